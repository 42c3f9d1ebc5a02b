/*
 * Shows up to four collection icons and snaps each star tweener to its start or end pose for the
 * given level, without playing any animation.
 */
using System.Linq;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runnerunner.Views
{
	public class AwardCollectionCompleteView : MonoBehaviour 
	{
		#region Inspector variables

		[SerializeField] private UILabel _awardDescriptionLabel;
		
		#endregion

	    #region Member variables

		private int _level;

		#endregion

        #region Properties

		public UISprite[] Icons = new UISprite[4];
		
		#endregion

		#region Public members

		public void SetValues(string[] sprites, int level)
        {
			// Copies as many sprite names as the smaller of 4 and Icons.Count(); sprites needs at
			// least that many entries, or indexing throws.
			for(var i = 0; i < 4 && i < Icons.Count(); i++)
				Icons[i].spriteName = sprites[i];
			_level = level;
			var collectionStar = GetComponents<UIPlayTween>();

            foreach (var component in collectionStar)
            {
				var uiTweener = component.GetComponentsInChildren<UITweener>();
				
				foreach (var tw in uiTweener)
				{
					// For level 2, tweeners in groups 10 and 11 snap to their end pose, and groups
					// 12 and higher snap to their start pose.
					if(tw.tweenGroup < 10 + level)
						tw.SetCurrentValueToEnd();
					else
						tw.SetCurrentValueToStart();
				}
                // Only the tweeners under the first UIPlayTween on this object are set.
                break;
            }
        }

		#endregion
	}
}
