/*
 * Shows queued info messages one at a time in a popup. Show displays the next queued text. When
 * the close tween finishes, OnClose replays the tween with the next message, or asks ViewManager
 * to hide the popup once the queue is empty.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class InfoPopupView : BaseUIView
    {
        [SerializeField]
        private UILabel _text;

        private readonly Queue<string> _infoToShow = new Queue<string>();

        public IRootUIViewManager ViewManager { get; set; }

        public override void Show()
        {
            SetValues();
            base.Show();
        }

        public void AddValues(string text)
        {
            _infoToShow.Enqueue(text);
        }

        /// <summary>
        /// The same tweener is rewound and played forward for each remaining message.
        /// </summary>
        public void OnClose(UITweener tweener)
        {
            if(_infoToShow.Count > 0)
            {
                SetValues();
                tweener.ResetToBeginning();
                tweener.PlayForward();
            }
            else
            {
                if (ViewManager != null)
                    ViewManager.HidePopup(this);
            }
        }
        
        private void SetValues()
        {
            _text.SetText(_infoToShow.Dequeue());
        }
    }
}
