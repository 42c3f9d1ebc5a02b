/*
 * Fills one list entry for a contest reward tier: the rank range, the rank icon, the real prize
 * texture and its localized description, plus an optional in-game lot. The description uses one of
 * two localization format strings, chosen by prize type and filled with the prize description in
 * the current language. Without a lot, the in-game group is hidden and its icon height set to
 * zero. The original height is cached on the first Initialize and restored when a lot is shown.
 * OnEnable repositions the group's table.
 */
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Model.Enums;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class ContestUniqueRewardListItem : MonoBehaviour
	{
		[SerializeField] private string _compulsoryPrizeLocKey;
		[SerializeField] private string _drawingPrizeLocKey;

		[SerializeField] private UILabel _places;
		[SerializeField] private UILabel _description;
		[SerializeField] private UITexture _prizeIcon;

		[SerializeField] private RateIconView _rateIcon;

		[SerializeField]  private GameObject _ingamePrizeGroup;
		[SerializeField] private UISprite _ingamePrizeIcon;
		[SerializeField] private UILabel _ingamePrizeAmount;

		private int _initialIngamePrizeIconHeight;
		private UITable _ingamePrizeGroupTable;

		public void Initialize(ContestRatingRewardInfo rewardInfo)
		{
			// Later calls skip this because the cached height is non-zero. An icon whose height is
			// zero from the start would be read again on each call.
			if (_initialIngamePrizeIconHeight == 0)
			{
				_initialIngamePrizeIconHeight = _ingamePrizeIcon.height;
				_ingamePrizeGroupTable = _ingamePrizeGroup.GetComponent<UITable>();
			}

			// The icon is chosen from the end rank of the tier.
			_rateIcon.Show(rewardInfo.EndRank);

			// Ranks 4 to 10 show "4 - 10", and a single rank 1 shows "1".
			if (rewardInfo.StartRank != rewardInfo.EndRank)
			{
				_places.SetText(rewardInfo.StartRank + " - " + rewardInfo.EndRank);
			}
			else
			{
				_places.SetText(rewardInfo.StartRank);
			}

			// rewardInfo and its RealPrize must be non-null here.
			_prizeIcon.mainTexture = rewardInfo.RealPrize.Icon;

			// Any type other than Compulsory uses the drawing prize key.
			if (rewardInfo.RealPrizeType == RealPrizeType.Compulsory)
			{
				_description.SetText(string.Format(Localization.Get(_compulsoryPrizeLocKey), rewardInfo.RealPrize.GetDescription(Localization.language)));
			}
			else
			{
				_description.SetText(string.Format(Localization.Get(_drawingPrizeLocKey), rewardInfo.RealPrize.GetDescription(Localization.language)));
			}

			if (rewardInfo.Lot != null)
			{
				// Restores the height that an earlier call without a lot may have set to zero.
				_ingamePrizeIcon.height = _initialIngamePrizeIconHeight;
				_ingamePrizeGroup.SetActive(true);

				_ingamePrizeIcon.spriteName = rewardInfo.Lot.IconName;
				if (rewardInfo.Lot.Amount > 0)
				{
					_ingamePrizeAmount.gameObject.SetActive(true);
					_ingamePrizeAmount.SetText(rewardInfo.Lot.Amount);
				}
				else
				{
					_ingamePrizeAmount.gameObject.SetActive(false);
				}
			}
			else
			{
				// The height stays zero until a later call with a lot restores the cached value.
				_ingamePrizeIcon.height = 0;
				_ingamePrizeGroup.SetActive(false);
			}
		}

		void OnEnable()
		{
			RepositionTables();
		}

		private void RepositionTables()
		{
			// The table is cached only once Initialize has run, so enabling the item before that
			// does nothing.
			if (_ingamePrizeGroupTable != null)
			{
				_ingamePrizeGroupTable.Reposition();
			}
		}
	}
}
