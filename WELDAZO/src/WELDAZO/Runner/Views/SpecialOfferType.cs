/*
 * Currencies a special offer can be for: whistles or coins.
 */
namespace WELDAZO.Runner.Views
{
	public enum SpecialOfferType
	{
		Whistles,
		Coins
	}
}
