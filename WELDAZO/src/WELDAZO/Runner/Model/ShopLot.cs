using WELDAZO.Runner.Model.Enums;

namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// One thing to buy in the shop (Shop.Shop, Shop.Characters, Shop.PackItems, earn-coins
	/// links). Price is the store price once IAP has answered, ConfigPrice the price from the
	/// table; ObjId names what is bought, as the lot type reads it.
	/// </summary>
	public class ShopLot
	{
		public int Id { get; set; }

		public bool Disposable { get; set; }

		public ShopSection Section { get; set; }

		public LotType Type { get; set; }

		public string ObjId { get; set; }

		public string PackId { get; set; }

		public string IconName { get; set; }

		public string NameKey { get; set; }

		public string DescrKey { get; set; }

		public string SpecialPrefab { get; set; }

		public Currency Currency { get; set; }

		public string BundleId { get; set; }

		public float Price { get; set; }

		public float ConfigPrice { get; set; }

		public string LocalizedPrice { get; set; }

		public int Amount { get; set; }

		public bool OpeningItem { get; set; }
	}
}
