/// <summary>
/// Holds the shop product enum, whose names ShopController also uses as store product ids.
/// </summary>
public class PluginsConfiguration
{
	public enum ShopItems { unlockCar, unlockLevel }
}
