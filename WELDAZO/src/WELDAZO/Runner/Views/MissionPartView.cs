/*
 * One row of a mission list: a description label, plus either a progress icon with a count or a
 * done mark. Setting Progress, Description or ProgressText redraws only when the value changes.
 * OnEnable redraws everything, so values set while the row was inactive appear once it is enabled.
 */
using System;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MissionPartView : MonoBehaviour
    {
        [SerializeField, Tooltip("объект марки выполнения, должен содержать и надпись Completed")] 
        private GameObject _doneMark;

        [SerializeField, Tooltip("объект иконки, чтобы скрывать под иконкой выполнения, должен содержать объект прогресс-бара")] 
        private GameObject _iconObject;

        [SerializeField, Tooltip("отображает описание задания")]
        private UILabel _descriptionText;

        private UILabel _progressText;

        private UISprite _iconSprite;

        private uint? _progress;
        private string _description;
        private string _progressTxt;

        /// <summary>
        /// Null means the mission is done; any value, including 0, means it is in progress.
        /// </summary>
        public uint? Progress
        {
            get
            {
                return this._progress;
            }

            set
            {
                uint? progress = this._progress;
                // Compares the two nullables by hand: they are equal only when both lack a value
                // or both hold the same value.
                if (progress.GetValueOrDefault() == value.GetValueOrDefault() && progress.HasValue == value.HasValue)
                {
                    return;
                }
                this._progress = value;
                this.UpdateProgress();
            }
        }

        private void UpdateProgress()
        {
            // Exactly one of the done mark and the icon is visible at a time.
            _doneMark.SetActive(!this._progress.HasValue);
            _iconObject.SetActive(this._progress.HasValue);

            this.UpdateProgressText();
        }
        
        public string Description
        {
            get
            {
                return this._description;
            }

            set
            {
                if(this._description == value) return;

                this._description = value;
                this.UpdateDescription();
            }
        }

        private void UpdateDescription()
        {
          this._descriptionText.text = this._description;
        }

        public string ProgressText
        {
            get
            {
                return this._progressTxt;
            }

            set
            {
                if(this._progressTxt == value) return;

                this._progressTxt = value;
                this.UpdateProgressText();
            }
        }

        private void UpdateProgressText()
        {
            // The screen fills its rows when its mediator registers, in the screen's own Awake,
            // which comes before the rows' Awake.
            if (this._progressText == null) this.Awake();
            // ProgressTxt is joined into the format string, so the count always comes first: 5 and
            // "runs" give "5 runs". A "{0}" inside the text also receives the count, and a higher
            // index such as "{1}" throws FormatException. With no progress, the count shows as 0.
            this._progressText.text = string.Format("{0} " + this._progressTxt, (this._progress.HasValue ? this._progress.Value : 0u).ToString());
        }

        private void Awake()
        {
            // Takes the first UILabel and the first UISprite under the icon object, inactive ones
            // included, so the count label must be the first label in that hierarchy.
            this._progressText = this._iconObject.GetComponentsInChildren<UILabel>(true).FirstOrDefault();

            this._iconSprite = this._iconObject.GetComponentsInChildren<UISprite>(true).FirstOrDefault();
        }

        private void OnEnable()
        {
            this.UpdateProgress();
            this.UpdateDescription();
        }
    }
}
