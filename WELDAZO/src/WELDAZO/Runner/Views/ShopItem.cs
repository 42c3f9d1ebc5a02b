/*
 * Fills one shop row from a ShopLot: name, description, amount, price and currency, an owned-count
 * marker, a row of pooled grade markers for upgrades, a mission text, and child pack elements
 * matched by pack id. Setup must run before Reexpand, ResetText or the buy button, because they
 * read the Lot, Owner and _shopView it stores. Reexpand returns the row height taken from the
 * owning ShopTable and, for expandable sections, swaps the wrapped and unwrapped backgrounds. A
 * UIToggle on the same object raises Click with the lot's name key, and the buy button asks the
 * ShopView to buy the lot by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views.Params;
using WELDAZO.Unity.Extensions;
using WELDAZO.Generic.Extensions;
using System.Linq;

namespace WELDAZO.Runner.Views
{
	public class ShopItem : MonoBehaviour
	{
		#region Public members

		public event Action<string> Click;

		public bool? Expanded{ get; set; }
		public ShopLot Lot{ get; protected set; }
		[SerializeField]
		public UILabel Name;
		
		protected ShopTable Owner { get; set; }

		#endregion

		#region Protected members
		
		[SerializeField]
		protected UILabel _description;
		[SerializeField]
		private UILabel _price;
		[SerializeField]
		private UISprite _currencyImg;
		[SerializeField]
		protected UISprite _icon;
		[SerializeField]
		protected UILabel _count;
		[SerializeField]
		private UILabel _missionDescription;
		[SerializeField]
		protected UIButton _btnBuy;
		[SerializeField]
		private GameObject _youHave;
		[SerializeField]
		private UIGrid _beadyStack;
		[SerializeField]
		private GameObject _beady;
		[SerializeField]
		private GameObject _wrappedBack;
		[SerializeField]
		private GameObject _unwrappedBack;

		[SerializeField]
		private string _packId;

		protected virtual void Awake()
		{
			// Includes inactive children, so elements hidden by an earlier Setup are still found.
			_packElements = GetComponentsInChildren<ShopItemPackElement>(true);

			UIToggle toggle = GetComponent<UIToggle>();
			if(toggle)
			{
				// The lambda reads Lot when the toggle changes, not when it is wired, so it sees
				// the lot from the latest Setup.
				EventDelegate.Add(toggle.onChange, () => { Click.Dispatch(Lot.NameKey); });
			}

			_btnBuy.onClick.Add(new EventDelegate(BtnBuyClick));
		}

		public virtual void Setup(ShopView shopView, ShopTable shopTable, ShopLot lot, IEnumerable<ShopLot> packLots, int grade, int maxGrade)
		{
			_shopView = shopView;
			Owner = shopTable;
			Lot = lot;

			// At the top grade the buy button and price are hidden; for example, grade 3 of 3
			// hides them and grade 2 of 3 shows them.
			_btnBuy.gameObject.SetActive(grade != maxGrade);
			if(_price)
			{
				_price.enabled = grade != maxGrade;
			}

			// Offer lots keep the button object active but disable its UIButton component.
			_btnBuy.enabled = (lot.Section != ShopSection.Offer);

			if(_icon)
			{
				_icon.SetSprite(lot.IconName);
			}
			Name.SetText(Localization.Get(lot.NameKey));

			if(_description != null)
			{
				_description.SetText(Localization.Get(lot.DescrKey));
			}

			// The amount label is filled only for these three sections.
			if(lot.Section == ShopSection.Boost1 || lot.Section == ShopSection.Bank1 || lot.Section == ShopSection.Bank2)
			{
				if(_count != null)
				{
					_count.SetText(StringDisplay.GetStringWithSeparator(lot.Amount, " "));
				}
			}

			if(grade != maxGrade && _price != null)
			{
				_price.SetText(lot.LocalizedPrice);
			}

			if(_currencyImg != null)
			{
				_currencyImg.enabled = grade != maxGrade;
			}
			// Toot lots swap in the Toot currency sprite, and other currencies keep the sprite set
			// on the prefab.
			if(_currencyImg != null && lot.Currency == Currency.Toot)
			{
				_currencyImg.SetSprite("GUI_Toot_small");
			}

			if (lot.Type == LotType.BoostUsage)
			{
				_youHave.SetActive(true);
			}

			if(_beadyStack)
			{
				_beadyStack.gameObject.SetActive(false);
			}
			if(lot.Type == LotType.BoostUpgrade)
			{
				if(_beadyStack)
				{
					_youHave.SetActive(false);
					_beadyStack.gameObject.SetActive(true);
					_grade = grade;
				}
				// Markers are only ever added: _maxGrade remembers how many exist, so a later
				// Setup pops just the missing ones. For example, 3 existing markers and a maxGrade
				// of 5 pop two more.
				if(_maxGrade < maxGrade)
				{
					for(int i = _maxGrade; i < maxGrade; i++)
					{
						GameObject newBeady = WELDAZO.Unity.ObjectPool.PoolManagerSingleton.Pop(_beady, Vector3.zero, _beadyStack.transform, true).Instance;
						_beadies.Add(newBeady.GetComponent<Beady>());
					}

					_maxGrade = maxGrade;
					if(_beadyStack)
					{
						_beadyStack.GetComponent<UIGrid>().repositionNow = true;
					}
				}

				// Fills the markers below the grade; for example, grade 2 with 4 markers fills the
				// first two and empties the other two.
				for(int i = 0; i < _maxGrade; i++)
				{
					_beadies[i].FillUp(i < _grade);
				}
			}

			if(_missionDescription != null)
			{
				if(lot.Type == LotType.Mission)
				{
					_missionDescription.enabled = true;
					// The mission text key is "MISSION" joined to the lot's object id.
					_missionDescription.SetText(Localization.Get("MISSION" + lot.ObjId));
				}
				else
				{
					_missionDescription.enabled = false;
				}
			}

			if(!string.IsNullOrEmpty(_packId))
			{
				// Pairs matching pack lots with elements in order. j carries over, so the second
				// loop hides every element beyond the matched lots. For example, 4 elements and 2
				// matching lots show the first two and hide the rest.
				var packItems = packLots.Where(l => l.PackId == _packId).ToArray();
				int j = 0;
				for(; j < _packElements.Length && j < packItems.Length; j++)
				{
					_packElements[j].Item = packItems[j];
					_packElements[j].gameObject.SetActive(true);
				}

				for(; j < _packElements.Length; j++)
				{
					_packElements[j].gameObject.SetActive(false);
				}
			}
		}

		public float Reexpand()
		{
			float height = 0;
			
			switch (Lot.Section)
			{
				case ShopSection.Boost1:
				case ShopSection.Bank1:
				case ShopSection.Bank2:
				case ShopSection.Offer:
					switch (Lot.Type)
					{
						case LotType.Pack:
							height = Owner.ItemPackCellHeight;
							break;
						default:
							height = Owner.SimpleItemCellHeight;
							break;
					}
					break;
				
				case ShopSection.Boost2:
				case ShopSection.Boost3:
					// Boost2 and Boost3 rows have two heights, and a null Expanded counts as
					// collapsed.
					bool expanded = Expanded.HasValue && Expanded.Value;
					height = expanded ? Owner.ItemUnwrappedCellHeight : Owner.ItemWrappedCellHeight;
					_unwrappedBack.SetActive(expanded);
					_wrappedBack.SetActive(!expanded);
					break;
			}
			// Sections not listed give a height of zero.
			return height;
		}
		
		public virtual void ResetText(ShopChangeParams vals)
		{
			if(Lot.Type == LotType.BoostUsage)
			{
				// The lot's object id is parsed as an integer powerup index, and a non-numeric id
				// makes int.Parse throw.
				var powUpType = Owner.Owner.PowerupsSettings.GetPowerupType(int.Parse(Lot.ObjId));
				switch (powUpType)
				{
				case Level.PowerupType.ElletraLogo:
					_count.SetText(vals.ElletraLogos);
					break;
				case Level.PowerupType.Medal:
					_count.SetText(vals.Medals);
					break;
				case Level.PowerupType.Shield:
					_count.SetText(vals.Shields);
					break;
				default:
					break;
				}
			}
		}
		
		public void OnShowPrizes()
		{
			_shopView.OnShowPrizes ();
		}

		public void BtnBuyClick()
		{
			// Does nothing until Setup has stored a view.
			if (_shopView != null) 
			{
				_shopView.OnShopButtonClick (Lot.Id);
			}
		}
		
		#endregion
		
		#region Private members
		
		private readonly List<Beady> _beadies = new List<Beady>();
		private ShopItemPackElement[] _packElements;
		private int _grade;
		private int _maxGrade;
		protected ShopView _shopView;
		
		#endregion

	}
}
