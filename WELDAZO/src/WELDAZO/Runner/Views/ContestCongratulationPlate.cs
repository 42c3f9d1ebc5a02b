/*
 * Fills a congratulation plate for a rating reward by putting the prize description, in the
 * current language, into a localized template chosen by the real prize type, then sets the prize
 * texture when one exists.
 */
using WELDAZO.Runner.Model.Contests;
using UnityEngine;
using WELDAZO.Runner.Model.Enums;

namespace WELDAZO.Runner.Views
{
    public class ContestCongratulationPlate : MonoBehaviour
    {
        [SerializeField] private string _drawingPrizeLocKey;
        [SerializeField] private string _compulsoryPrizeLocKey;
        [SerializeField] private UILabel _prizeInfo;
        [SerializeField] private UITexture _prizeIcon;

        public void Set(ContestRatingRewardInfo rewardInfo)
        {
            var prizeInfoLocKey = rewardInfo.RealPrizeType == RealPrizeType.Drawing ? _drawingPrizeLocKey : _compulsoryPrizeLocKey;
            _prizeInfo.SetText(string.Format(Localization.Get(prizeInfoLocKey),
                rewardInfo.RealPrize.GetDescription(Localization.language)));

            // Without an icon, the texture already on the widget stays in place.
            if (rewardInfo.RealPrize.Icon != null)
            {
                _prizeIcon.mainTexture = rewardInfo.RealPrize.Icon;
            }
        }
    }
}
