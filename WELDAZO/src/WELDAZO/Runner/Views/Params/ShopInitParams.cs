/*
 * Lot lists used to build the shop, one per section; PackLots can be any enumerable rather than a
 * list.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Views.Params
{
    public class ShopInitParams
    {
        public List<ShopLot> BoostSpecs;
        public List<ShopLot> BoostSingles;
        public List<ShopLot> BoostUpgrades;
        public List<ShopLot> BankGold;
        public List<ShopLot> BankToot;
        public List<ShopLot> Offers;
        public IEnumerable<ShopLot> PackLots;
    }
}
