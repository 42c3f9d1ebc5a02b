/*
 * Builds the shop catalogue from config tables and answers queries about it. Configure must run
 * once before any getter. It loads lots into _shopLots, attaches pack contents and earn-coins link
 * lots, and drops lots whose bag, character, pack contents or quest is absent. It then groups the
 * remaining lots by section and links special offers to their lots. Store prices replace config
 * prices for lots with a bundle id, either at once or when the IAP controller reports it is
 * initialised, and PricesUpdated fires after each refresh. Queries filter these collections by
 * current inventory and earn-coins state, so their results change as purchases are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
	internal class ShopController : IConfigurable, IShopController
	{
		[Inject]
		public IInventory Inventory { private get; set; }

		[Inject]
		public IGiftGenerator GiftGenerator { private get; set; }

		[Inject]
		public IProgressManager ProgressManager { private get; set; }

		[Inject]
		public ICharacters Characters { private get; set; }

		[Inject]
		public IAPController IAPController { private get; set; }

		[Inject]
		public EarnCoinsController EarnCoins { private get; set; }

		/// <summary>
		/// GetBagPacks returns this array itself, not a copy.
		/// </summary>
		private int[] _bagPacks;

		/// <summary>
		/// Holds every lot that passed filtering in Configure, keyed by lot id. Earn-coins link
		/// lots are never stored here, so they get no store prices and no section grouping.
		/// </summary>
		private readonly Dictionary<Int32, ShopLot> _shopLots = new Dictionary<Int32, ShopLot>();

		private readonly Dictionary<ShopSection, List<ShopLot>> _sectionedShopLots = new Dictionary<ShopSection, List<ShopLot>>();

		private readonly List<ShopLot> _packLots = new List<ShopLot>();

		/// <summary>
		/// Pack contents grouped by PackId; each list keeps the table's row order.
		/// </summary>
		private readonly Dictionary<string, List<ShopLot>> _organizedPackLots = new Dictionary<string, List<ShopLot>>();

		/// <summary>
		/// Keyed by the config entry id, not the lot id, although GetAvailableLots matches links on
		/// the lot Id.
		/// </summary>
		private readonly Dictionary<string, ShopLot> _earnCoinsLinksLots = new Dictionary<string, ShopLot>();

		private SpecialOfferInfo[] _specialOffersInfo;

		private SpecialOffersTable _specialOffersTable;

		public event Action PricesUpdated;


		public ShopController()
		{
		}

		public int[] GetBagPacks()
		{
			return this._bagPacks;
		}

		/// <summary>
		/// Returns the stored list itself rather than a copy, unlike the parameterless overload. An
		/// unknown pack id gives an empty sequence.
		/// </summary>
		public IEnumerable<ShopLot> GetPackLots(string packId)
		{
			IEnumerable<ShopLot> result;
			if (this._organizedPackLots.ContainsKey(packId))
			{
				IEnumerable<ShopLot> enumerable = this._organizedPackLots[packId];
				result = enumerable;
			}
			else
			{
				result = Enumerable.Empty<ShopLot>();
			}
			return result;
		}

		public IEnumerable<ShopLot> GetPackLots()
		{
			return this._packLots.ToList<ShopLot>();
		}

		/// <summary>
		/// A section with no lots has no key in _sectionedShopLots, so the dictionary indexer
		/// throws KeyNotFoundException. The Offer case only reads that key when the earn-coins
		/// video state is known and available.
		/// </summary>
		public List<ShopLot> GetAvailableLots(ShopSection section)
		{
			List<ShopLot> result;
			switch (section)
			{
			case ShopSection.Character:
			{
				return (from l in this._sectionedShopLots[section]
				where !this.Inventory.IsCharacterUnlocked(l.ObjId)
				select l).ToList<ShopLot>();
			}
			case ShopSection.Offer:
			{
				// Config offer lots are hidden while the earn-coins state is Unknown or No, but
				// link lots are still appended below.
				IEnumerable<ShopLot> enumerable = (this.EarnCoins.CurrState == EarnCoinsVideoState.Unknown || this.EarnCoins.CurrState == EarnCoinsVideoState.No) ? Enumerable.Empty<ShopLot>() : this._sectionedShopLots[ShopSection.Offer];
				// A lot with a bundle id is dropped once that bundle is owned; lots with no bundle
				// id always stay.
				enumerable = from l in enumerable
				where string.IsNullOrEmpty(l.BundleId) || !this.Inventory.BundlesOwned.Contains(l.BundleId)
				select l;
				// A link lot is shown only while its lot Id is listed in AvailableLinks.
				enumerable = enumerable.Concat(from l in this._earnCoinsLinksLots.Values
				where this.EarnCoins.AvailableLinks.Contains(l.Id)
				select l);
				return enumerable.ToList<ShopLot>();
			}
			default:
				result = (from l in this._sectionedShopLots[section]
				where string.IsNullOrEmpty(l.BundleId) || !this.Inventory.BundlesOwned.Contains(l.BundleId)
				select l).ToList<ShopLot>();
				break;
			}
			return result;
		}

		/// <summary>
		/// Linear scan that returns the first lot in dictionary order with a matching bundle id, or
		/// null if none matches.
		/// </summary>
		public ShopLot GetLotByBundleId(string bundleId)
		{
			ShopLot result;
			foreach (KeyValuePair<Int32, ShopLot> keyValuePair in this._shopLots)
			{
				if (keyValuePair.Value.BundleId == bundleId)
				{
					result = keyValuePair.Value;
					return result;
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// A null or empty objId means no ObjId filter, so only the type is matched.
		/// </summary>
		public List<ShopLot> GetLots(LotType type, string objId = "")
		{
			return string.IsNullOrEmpty(objId) ? ((from l in this._shopLots.Values
			where l.Type == type
			select l).ToList<ShopLot>()) : ((from l in this._shopLots.Values
			where l.Type == type && string.Equals(l.ObjId, objId)
			select l).ToList<ShopLot>());
		}

		public bool HasLot(Int32 lotId)
		{
			return this._shopLots.ContainsKey(lotId);
		}

		/// <summary>
		/// Throws KeyNotFoundException for an id that was never loaded or was removed in Configure;
		/// call HasLot first when unsure.
		/// </summary>
		public ShopLot GetLot(Int32 id)
		{
			return this._shopLots[id];
		}

		public ShopLot GetLotByName(string objId)
		{
			return this._shopLots.Values.FirstOrDefault((ShopLot s) => s.ObjId == objId);
		}

		/// <summary>
		/// Expects the special offers table to hold three entries per SpecialOfferType, in enum
		/// order. For example, a type with value 2 copies entries 6, 7 and 8.
		/// </summary>
		public SpecialOfferInfo[] GetSpecialOffers(SpecialOfferType type)
		{
			int num = (int)type * 3;
			SpecialOfferInfo[] array = new SpecialOfferInfo[3];
			Array.Copy(this._specialOffersInfo, num, array, 0, 3);
			return array;
		}

		public void Configure(params IConfigTable[] configTables)
		{
			ShopLotsTable shopLotsTable = configTables.OfType<ShopLotsTable>().FirstOrDefault<ShopLotsTable>();
			ShopCharacterTable shopCharacterTable = configTables.OfType<ShopCharacterTable>().FirstOrDefault<ShopCharacterTable>();
			ShopPacksTable shopPacksTable = configTables.OfType<ShopPacksTable>().FirstOrDefault<ShopPacksTable>();
			EarnCoinsLinksConfigTable earnCoinsLinksConfigTable = configTables.OfType<EarnCoinsLinksConfigTable>().FirstOrDefault<EarnCoinsLinksConfigTable>();
			BagPacksTable bagPacksTable = configTables.OfType<BagPacksTable>().FirstOrDefault<BagPacksTable>();
			SpecialOffersTable specialOffersTable = configTables.OfType<SpecialOffersTable>().FirstOrDefault<SpecialOffersTable>();
			// AddLots must run before AddPackLots, which keeps pack rows only for pack lots
			// already loaded. Ids already present are skipped, so on a shared id the general lots
			// table wins over the character table.
			this.AddLots(shopLotsTable);
			this.AddLots(shopCharacterTable);
			this.AddPackLots(shopPacksTable);
			this.AddEarnCoinsLinksLots(earnCoinsLinksConfigTable);
			this._bagPacks = bagPacksTable.ReadBagPacks();
			this._specialOffersTable = specialOffersTable;
			IEnumerable<ShopLot> enumerable = from l in this._shopLots.Values
			where l.Type == LotType.Bag
			select l;
			// Ids are collected first and removed afterwards because the queries enumerate
			// _shopLots.Values lazily, and removing entries during that enumeration would throw.
			List<Int32> list = new List<Int32>();
			foreach (ShopLot shopLot in enumerable)
			{
				if (!this.GiftGenerator.HasBag(shopLot.ObjId))
				{
					list.Add(shopLot.Id);
				}
			}
			IEnumerable<ShopLot> enumerable2 = from l in this._shopLots.Values
			where l.Section == ShopSection.Character
			select l;
			foreach (ShopLot shopLot2 in enumerable2)
			{
				if (!this.Characters.HasCharacter(shopLot2.ObjId))
				{
					list.Add(shopLot2.Id);
				}
			}
			// A pack lot survives only if AddPackLots found at least one content row for it.
			IEnumerable<ShopLot> enumerable3 = from l in this._shopLots.Values
			where l.Type == LotType.Pack
			select l;
			foreach (ShopLot shopLot3 in enumerable3)
			{
				ShopLot lot = shopLot3;
				if (!this._packLots.Any((ShopLot l) => l.PackId == lot.ObjId))
				{
					list.Add(lot.Id);
				}
			}
			IEnumerable<ShopLot> enumerable4 = from l in this._shopLots.Values
			where l.Type == LotType.Mission
			select l;
			foreach (ShopLot shopLot4 in enumerable4)
			{
				// Mission lot ObjIds must be integer quest ids; Int32.Parse throws on anything
				// else.
				int num = Int32.Parse(shopLot4.ObjId);
				if (!this.ProgressManager.HasQuest(num))
				{
					list.Add(shopLot4.Id);
				}
			}
			foreach (Int32 key in list)
			{
				this._shopLots.Remove(key);
			}
			// Grouping happens after removal, so sections hold only the lots that passed the
			// checks above.
			foreach (KeyValuePair<Int32, ShopLot> keyValuePair in this._shopLots)
			{
				if (this._sectionedShopLots.ContainsKey(keyValuePair.Value.Section))
				{
					this._sectionedShopLots[keyValuePair.Value.Section].Add(keyValuePair.Value);
				}
				else
				{
					this._sectionedShopLots.Add(keyValuePair.Value.Section, new List<ShopLot>
					{
						keyValuePair.Value
					});
				}
			}
			// Prices are refreshed now if the IAP controller is ready, otherwise when it raises
			// IapInited. This decides what the special offer comparison below sees: store prices
			// in the first case, config prices in the second.
			if (this.IAPController.Inited)
			{
				this.UpdatePricesFromStore();
			}
			else
			{
				IAPController iapcontroller = this.IAPController;
				Action value = new Action(this.UpdatePricesFromStore);
				iapcontroller.IapInited += value;
			}
			this._specialOffersInfo = this._specialOffersTable.ReadSpecialOffers();
			// Each offer must name lot ids that survived filtering, because GetLot throws
			// otherwise.
			foreach (SpecialOfferInfo specialOfferInfo in this._specialOffersInfo)
			{
				specialOfferInfo.Lot = this.GetLot(specialOfferInfo.LotId);
				specialOfferInfo.OldLot = this.GetLot(specialOfferInfo.OldLotId);
				// A price difference above 0.001 sets NewPrice to true. Equal prices with a
				// different Amount set it to false. If both match, NewPrice keeps the value
				// ReadSpecialOffers gave it.
				if (Mathf.Abs(specialOfferInfo.Lot.Price - specialOfferInfo.OldLot.Price) > 0.001f)
				{
					specialOfferInfo.NewPrice = true;
				}
				else if (specialOfferInfo.Lot.Amount != specialOfferInfo.OldLot.Amount)
				{
					specialOfferInfo.NewPrice = false;
				}
			}
		}

		/// <summary>
		/// For each lot whose bundle id the store knows, overwrites Price and LocalizedPrice with
		/// the store's values. ConfigPrice keeps the config value, and lots for which the store
		/// returns null keep their config prices.
		/// </summary>
		private void UpdatePricesFromStore()
		{
			foreach (KeyValuePair<Int32, ShopLot> keyValuePair in this._shopLots)
			{
				if (!string.IsNullOrEmpty(keyValuePair.Value.BundleId))
				{
					RalneVan.IAP.IProduct productById = RalneVan.SdkMain.IAP.GetProductById(keyValuePair.Value.BundleId);
					if (productById != null)
					{
						keyValuePair.Value.LocalizedPrice = productById.LocalPrice;
						keyValuePair.Value.Price = productById.Price;
					}
				}
			}
			this.PricesUpdated.Dispatch();
		}

		private void AddPackLots(ShopPacksTable table)
		{
			// Pack ids come from pack lots already in _shopLots, so rows for unknown packs are
			// ignored.
			List<string> packIds = (from l in this._shopLots.Values
			where l.Type == LotType.Pack
			select l.ObjId).ToList<string>();
			int rowsCount = table.RowsCount;
			for (int i = 0; i < rowsCount; i++)
			{
				// Column 1 holds the pack id; columns 2 to 5 give the type, object id, icon and
				// amount of one item in the pack.
				string @string = table.GetString(i, 1);
				if (packIds.Contains(@string))
				{
					var shopLot = new ShopLot
					{
						Id = table.GetInt(i, 0),
						PackId = table.GetString(i, 1),
						Type = table.GetEnum<LotType>(i, 2),
						ObjId = table.GetString(i, 3),
						IconName = table.GetString(i, 4),
						Amount = table.GetInt(i, 5)
					};
					this._packLots.Add(shopLot);
					if (this._organizedPackLots.ContainsKey(shopLot.PackId))
					{
						this._organizedPackLots[shopLot.PackId].Add(shopLot);
					}
					else
					{
						var listLots = new List<ShopLot>() { shopLot };
						this._organizedPackLots.Add(shopLot.PackId, listLots);
					}
				}
			}
		}

		private void AddEarnCoinsLinksLots(EarnCoinsLinksConfigTable table)
		{
			foreach (EarnCoinsLinksConfigTable.Entry entry in table.Recources)
			{
				// Each link lot is a free gold reward in the Offer section, with no bundle id.
				ShopLot value = new ShopLot
				{
					Section = ShopSection.Offer,
					Type = LotType.Currency,
					IconName = string.Empty,
					NameKey = entry.nameKey,
					DescrKey = entry.descrKey,
					SpecialPrefab = entry.customPrefabName,
					Currency = Currency.Gold,
					Price = 0f,
					ConfigPrice = 0f,
					LocalizedPrice = string.Empty,
					Amount = (int)entry.amount,
					Id = entry.shopLotId
				};
				// A repeated entry id replaces the earlier lot.
				this._earnCoinsLinksLots[entry.id] = value;
			}
		}

		/// <summary>
		/// Reads columns 0 to 12 of a lot table. Any non-empty value in column 1 marks the lot
		/// Disposable, and column 11 seeds both Price and ConfigPrice.
		/// </summary>
		private void AddLots(ConfigTable table)
		{
			int rowsCount = table.RowsCount;
			for (int i = 0; i < rowsCount; i++)
			{
				int @int = table.GetInt(i, 0);
				if (!this._shopLots.ContainsKey(@int))
				{
					Currency @enum = table.GetEnum<Currency>(i, 9);
					// Non-Bucks prices are formatted by StringDisplay with a space separator;
					// Bucks prices use plain float ToString.
					ShopLot value = new ShopLot
					{
						Id = @int,
						Disposable = !string.IsNullOrEmpty(table.GetString(i, 1)),
						Section = table.GetEnum<ShopSection>(i, 2),
						Type = table.GetEnum<LotType>(i, 3),
						ObjId = table.GetString(i, 4),
						IconName = table.GetString(i, 5),
						NameKey = table.GetString(i, 6),
						DescrKey = table.GetString(i, 7),
						SpecialPrefab = table.GetString(i, 8),
						Currency = @enum,
						BundleId = table.GetString(i, 10),
						Price = table.GetFloat(i, 11),
						ConfigPrice = table.GetFloat(i, 11),
						LocalizedPrice = ((@enum != Currency.Bucks) ? StringDisplay.GetStringWithSeparator(table.GetFloat(i, 11), " ") : table.GetFloat(i, 11).ToString()),
						Amount = table.GetInt(i, 12)
					};
					// A row whose ObjId is RestorePurchases is not stored as a lot.
					if (!(value.ObjId == "RestorePurchases"))
					{
						this._shopLots.Add(@int, value);
					}
				}
			}
		}
	}
}
