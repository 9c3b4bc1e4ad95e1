using UnityEngine;

public class ShopButtons : MonoBehaviour
{
	public PluginsConfiguration.ShopItems product;

	public void PromtProduct()
	{
		SingletonBehaviour<ShopController>.instance.Purchase(product);
	}
}
