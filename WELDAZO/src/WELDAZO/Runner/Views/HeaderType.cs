/*
 * Header kinds used to title shop sections and coin screens.
 */
namespace WELDAZO.Runner.Views
{
	public enum HeaderType
	{
		SPECIALS_HEADER,
		SINGLE_USE_HEADER,
		UPGRADES_HEADER,
		EARN_COINS,
		GET_COINS_HEADER,
		GET_TOOTS_HEADER
	}
}
