/*
 * Fills one character slot with its avatar sprite and, for a character not yet owned, its progress
 * as collected items over needed items.
 */
using static WELDAZO.Runner.Mediators.RestoreMediator;
using WELDAZO.Unity.Services.Facebook.Graph;
using UnityEngine;

namespace WELDAZO.Runner.Views {
    public  class RestoreCharView : MonoBehaviour {

        [SerializeField] private UILabel _counter;
        [SerializeField] private UILabel _maxVal;
        [SerializeField] private UISprite _image;

        /// <summary>
        /// Owned characters hide the counter and needed total; others show collected over needed.
        /// </summary>
        public void SetVals(RestoreDTO.Character charInfo) {
            _image.spriteName = charInfo.Avatar;

            if (charInfo.Owned) {
                _maxVal.enabled = _counter.enabled = false;
            } else {
                // With NeededItems 10 and CollectedItems 3 the labels read "3" and "/10".
                _maxVal.SetText("/" + charInfo.NeededItems);
                _counter.SetText(charInfo.CollectedItems);
            }
        }
    }
}
