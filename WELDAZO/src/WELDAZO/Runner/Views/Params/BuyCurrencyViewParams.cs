/*
 * Parameter pair for a buy-currency view: an amount and a shop lot.
 */
using WELDAZO.Runner.Model;


namespace WELDAZO.Runner.Views.Params
{
    public struct BuyCurrencyViewParams
    {
        public int NeedMore { get; set; }
        public ShopLot Lot { get; set; }
    }
}
