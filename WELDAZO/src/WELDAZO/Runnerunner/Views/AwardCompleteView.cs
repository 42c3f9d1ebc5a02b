/*
 * Shows an award description and places star tweens for a level. SetValues writes the text, snaps
 * each star tweener to its end or start pose, and stores the level. ShowStars later plays the
 * UIPlayTween whose tweenGroup equals 10 plus that stored level. SetValues must therefore run
 * before ShowStars.
 */
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runnerunner.Views
{
	public class AwardCompleteView : MonoBehaviour 
	{
		#region Inspector variables

		[SerializeField] private UILabel _awardDescriptionLabel;
		
		#endregion
		
		#region Member variables

		private int _level;

		#endregion

		#region Public members

		public void SetValues(string awardDescription, int level)
		{
			_awardDescriptionLabel.SetText(awardDescription);
			_level = level;
			var collectionStar = GetComponents<UIPlayTween>();

            foreach (var component in collectionStar)
            {
				var uiTweener = component.GetComponentsInChildren<UITweener>();
				
				foreach (var tw in uiTweener)
				{
					// For level 1, the tweeners in group 10 end up finished, while groups 11 and
					// higher are reset to their start pose.
					if(tw.tweenGroup < 10 + level)
						tw.SetCurrentValueToEnd();
					else
						tw.SetCurrentValueToStart();
				}
                // Only the tweeners under the first UIPlayTween on this object are set.
                break;
            }
        }

        public void ShowStars()
        {
            var collectionStar = GetComponents<UIPlayTween>();

            foreach (var component in collectionStar)
            {
                // Only the first match plays; if no group matches, no stars animate.
                if (component.tweenGroup == 10 + _level)
                {
                    component.Play(true);
                    break;
                }
            }
        }

        #endregion
    }
}
