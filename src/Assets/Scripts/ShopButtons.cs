/*
 * A button handler that asks the single ShopController instance to buy its configured product.
 */
using UnityEngine;

public class ShopButtons : MonoBehaviour
{
	public PluginsConfiguration.ShopItems product;

	public void PromtProduct()
	{
		ShopController.instance.Purchase(product);
	}
}
