namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// One special offer (SpecialOffers.Offers): the offered lot and the regular lot it is shown
	/// against. The shop fills Lot and OldLot from the ids.
	/// </summary>
	public class SpecialOfferInfo
	{
		public int LotId { get; set; }

		public int OldLotId { get; set; }

		public ShopLot Lot { get; set; }

		public ShopLot OldLot { get; set; }

		public string ImageSource { get; set; }

		public bool IsPopular { get; set; }

		public bool IsDiscount { get; set; }

		public bool NewPrice { get; set; }
	}
}
