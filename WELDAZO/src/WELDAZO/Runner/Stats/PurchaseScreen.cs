/*
 * Screens from which a purchase can be started, for statistics.
 */
namespace WELDAZO.Runner.Stats
{
	public enum PurchaseScreen
	{
		OnStreetAfterCrash,
		ShopBoosts,
		ShopStore,
		ShopBoostsNotEnoughtCoins,
		GameOverScreen,
		CharacterScreen,
		BagOpeningView
	}
}
