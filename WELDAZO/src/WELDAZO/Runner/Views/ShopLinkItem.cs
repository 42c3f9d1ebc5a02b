/*
 * Shop row that only fills its name, description and amount and always enables its buy button,
 * skipping the base class's price, grade, mission and pack handling. Its empty Awake and ResetText
 * also skip the base toggle and buy-button wiring and the owned-count refresh.
 */
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Utility;
using UnityEngine;
using WELDAZO.Unity.Extensions;
using System.Collections.Generic;
using WELDAZO.Runner.Views.Params;

namespace WELDAZO.Runner.Views
{
	class ShopLinkItem : ShopItem
	{
		public override void Setup(ShopView shopView, ShopTable shopTable, ShopLot lot, IEnumerable<ShopLot> packLots, int grade, int maxGrade)
		{
			_shopView = shopView;
			Owner = shopTable;
			Lot = lot;

			_btnBuy.enabled = true;

			Name.SetText(Localization.Get(lot.NameKey));
			_description.SetText(Localization.Get(lot.DescrKey));
			_count.SetText(StringDisplay.GetStringWithSeparator(lot.Amount, " "));
		}
		
		protected override void Awake() { }
		public override void ResetText(ShopChangeParams vals) { }
	}
}
