/*
 * A full-screen popup that asks the player to rate the game. It shows a player character in a set
 * pose and a toggle for showing the popup again. Init sets the toggle, and
 * OnRepeateShowFlagChanged passes its new value to RepeateShowFlagChanged. The focus list puts the
 * toggle first, then every button.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class RateGameView : FocusableUiView
    {
        private const string _rateGamePoseKey = "RateGamePose";

        [SerializeField]
        private UIToggle _repeateShowFlag;

        [SerializeField]
        private Transform _charMount;

        public event Action<bool> RepeateShowFlagChanged;

        public override bool IsFullScreen
        {
            get { return true; }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get
            {
                // The toggle is yielded first, so it comes before the buttons in focus order.
                yield return _repeateShowFlag;

                // Passing true includes inactive buttons, unlike QuitGamePopupView.
                foreach (var btn in GetComponentsInChildren<UIButton>(true))
                {
                    yield return btn;
                }
            }
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        public void Init(bool repeateFlag)
        {
            _repeateShowFlag.value = repeateFlag;
        }

        /// <summary>
        /// The character is reparented under the mount and reset to unit scale, zero position and
        /// zero rotation. It must have an Animator with a state named by _rateGamePoseKey.
        /// </summary>
        public void SetCharacter(GameObject player)
        {
            player.transform.SetParent(_charMount);
            player.transform.localScale = new Vector3(1, 1, 1);
            // The chained assignment sets both the local position and the local rotation to zero.
            player.transform.localPosition = player.transform.localEulerAngles = Vector3.zero;

            player.GetComponent<Animator>().Play(_rateGamePoseKey);
        }

        public void OnRepeateShowFlagChanged()
        {
            RepeateShowFlagChanged.Dispatch(_repeateShowFlag.value);
        }
    }
}
