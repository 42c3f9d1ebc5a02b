/*
 * Shows one pack entry: assigning Item writes the lot's amount, formatted with a space separator,
 * to the label and sets the icon sprite.
 */
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Utility;
using UnityEngine;
using WELDAZO.Unity.Extensions;

namespace WELDAZO.Runner.Views
{
	public class ShopItemPackElement : MonoBehaviour
	{
		public ShopLot Item
		{
			set
			{
				_count.SetText(StringDisplay.GetStringWithSeparator(value.Amount, " "));
				_icon.SetSprite(value.IconName);
			}
		}
		[SerializeField]
		private UILabel _count;
		[SerializeField]
		private UISprite _icon;
	}
}
