/*
 * Fills one rating prize row. The rank icon comes from the end rank, and the place text is a
 * single rank or a start-end range, e.g. 4 and 10 give "4 - 10". The row also sets the prize
 * sprite and shows a count label only when the count is above zero.
 */
namespace WELDAZO.Runner.Views
{
    using UnityEngine;

    public class ContestRatingRewardListItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel _places;

        [SerializeField]
        private UILabel _prizeCount;

        [SerializeField]
        private UISprite _prizeIcon;

        [SerializeField]
        private RateIconView _rateIcon;

        public void Initialize(long startRank, long endRank, string prizeIconId, int prizeCount)
        {
            this._rateIcon.Show(endRank);

            if (startRank != endRank)
            {
                this._places.SetText(startRank + " - " + endRank);
            }
            else
            {
                this._places.SetText(startRank);
            }

            this._prizeIcon.spriteName = prizeIconId;

            if (prizeCount > 0)
            {
                this._prizeCount.SetText(prizeCount);
                this._prizeCount.gameObject.SetActive(true);
            }
            else
            {
                this._prizeCount.gameObject.SetActive(false);
            }
        }
    }
}
