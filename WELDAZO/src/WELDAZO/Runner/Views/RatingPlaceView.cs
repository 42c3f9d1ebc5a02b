/*
 * Fills a leaderboard row from the base data and then sets the clover count, formatted with a
 * separator, and a medal sprite.
 */
using System.Linq;
using UnityEngine;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Utility;
using WELDAZO.Unity.Extensions;
using WELDAZO.Unity.Services.Facebook.Graph;
using FriendInfo = WELDAZO.Runner.Model.RatingPlaceRecordInfo;

namespace WELDAZO.Runner.Views {
    public class RatingPlaceView : PlayerRatingViewBase<RatingPlaceRecordInfo> {
        [SerializeField] private UILabel _clovers;
        [SerializeField] private UISprite _medal;

        public override void SetData(RatingPlaceRecordInfo info) {
            base.SetData(info);
            // The first Style flag marks the player's own record, and the second marks ranks 1 to
            // 3; the player in the top three gets both.
            if (info.IsPlayerRecord && info.Rank < 4) {
                CurrStyle = new Style(true, true);
            } else if (info.IsPlayerRecord) {
                CurrStyle = new Style(true);
            } else if (info.Rank < 4) {
                CurrStyle = new Style(false, true);
            } else {
                CurrStyle = new Style();
            }
            _clovers.SetText(info.Value.GetStringWithSeparator());
            // The first medal name is shown, or "GUI_empty" when the record has no medals.
            _medal.spriteName = info.Medals.FirstOrDefault() ?? "GUI_empty";
            _medal.MakePixelPerfect();
        }
    }
}
