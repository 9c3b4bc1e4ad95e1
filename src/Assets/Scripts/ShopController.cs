/*
 * Buys and restores store products through Store callbacks, using the enum name as the product id
 * in both directions. unlockLevel unlocks every level, and unlockCar sets every car slot to 1 and
 * saves that array with PlayerPrefsX.
 */
using System;
using UnityEngine;

public class ShopController : SingletonBehaviour<ShopController>
{
	public void Purchase(PluginsConfiguration.ShopItems product)
	{
		Store.Purchase(product.ToString(), (bool paid) =>
		{
			if (paid)
			{
				Deliver(product);
			}
		});
	}

	public void RestorePurchases()
	{
		Store.RestorePurchases((string[] owned) =>
		{
			foreach (string productId in owned)
			{
				// An id that matches no enum name throws ArgumentException inside the callback.
				Deliver((PluginsConfiguration.ShopItems)Enum.Parse(typeof(PluginsConfiguration.ShopItems), productId));
			}
		});
	}

	void Deliver(PluginsConfiguration.ShopItems product)
	{
		switch (product)
		{
			case PluginsConfiguration.ShopItems.unlockLevel:
				GameManager.instance.UnlockAllLevels();
				break;
			case PluginsConfiguration.ShopItems.unlockCar:
				for (int i = 0; i < GameManager.instance.unlockedCars.Length; i++)
				{
					GameManager.instance.unlockedCars[i] = 1;
				}
				PlayerPrefsX.SetIntArray("UnlockedCars", GameManager.instance.unlockedCars);
				break;
		}
	}
}
