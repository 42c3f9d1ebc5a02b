/*
 * Declares lookups of shop lots by id, name, bundle id, type, shop section or pack, as well as bag
 * packs and special offers by type, with PricesUpdated for price changes.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// The shop's lots, packs, bag packs and special offers.
	/// </summary>
	public interface IShopController
	{
		event Action PricesUpdated;

		ShopLot GetLot(Int32 id);

		ShopLot GetLotByName(string objId);

		ShopLot GetLotByBundleId(string bundleId);

		/// <summary>
		/// objId is optional and defaults to an empty string.
		/// </summary>
		List<ShopLot> GetLots(LotType type, string objId = "");

		List<ShopLot> GetAvailableLots(ShopSection section);

		IEnumerable<ShopLot> GetPackLots(string packId);

		IEnumerable<ShopLot> GetPackLots();

		int[] GetBagPacks();

		SpecialOfferInfo[] GetSpecialOffers(SpecialOfferType type);
	}
}
