using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity.SceneHandling;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Reveal screen for a newly unlocked character. Call Init before Show: the timing coroutine
    /// reads _player on its first step, so Show without Init fails there.
    /// </summary>
    public class NewCharacterView : BaseUIView
    {
        #region serialized

        /// <summary>
        /// объект с надписью о продолжении тапом
        /// </summary>
		[SerializeField]
        private GameObject _tapToContinueObj;

        [SerializeField]
        private UILabel _characterName;

        /// <summary>
        /// объект, по козиции которого монтируется игрок (на UI)
        /// </summary>
        [SerializeField]
        private Transform _playerMountPoint;

        /// <summary>
        /// кнопка "поделиться"
        /// </summary>
        [SerializeField]
		private UIButton _shareBtn;
        
        [SerializeField]
        private UILabel _contestMultiplierCount;

        /// <summary>
        /// время от старта работы окна, через которое произойдет отобразбражение надписи о продолжении (сек) и станет возможным само продолжение
        /// </summary>
		[SerializeField, Range(0, 10)]
        private float _timeContinueActive = 3;

        /// <summary>
        /// Время спустя которе будет появляться новый перс
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float _characterAppearanceTime = 0.25f; 

        #endregion

        /// <summary>
        /// One thirtieth of a second, the step of the timing loop. Time is counted by adding this
        /// per step, not read from a clock, so the delays are counted in 30 fps steps.
        /// </summary>
        private const float Period = 0.033333335f;

        private GameObject _player;

        #region events

        public event Action HideView;

        public event Action ShareBtnClicked;

        #endregion

        protected override bool HasStandartCameraDisablerBehavior { get { return true; } }

        protected override void Awake()
        {
            base.Awake();
            // Dispatch is used so a click with no subscribers does not throw.
            _shareBtn.onClick.Add(new EventDelegate(() => ShareBtnClicked.Dispatch()));
        }

        /// <summary>
        /// вызывается в начале эффекта показа кнопки "поделиться" - для срабатывания эффекта (см. логику и параметры твинера с префаба окна рекорда)
        /// </summary>
        public void OnShareBtnShowed()
        {
            // Taking the sprite's current color as the button's default keeps NGUI from tweening
            // the button back to an older color when the share effect starts.
            _shareBtn.defaultColor = _shareBtn.GetComponent<UISprite>().color;
        }

        #region index

        /// <summary>
        /// отображает окно с новым персонажем
        /// </summary>
        public override void Show()
        {
            _characterName.gameObject.SetActive(true);
            _tapToContinueObj.SetActive(false);

            base.Show();

            StartCoroutine(TimingEnumerator());
        }

        public void Init(GameObject player, string charName)
        {
            if (player == null)
                throw new ArgumentNullException("player");

            _player = player;
            _player.transform.SetParent(_playerMountPoint);
            _player.transform.localScale = new Vector3(1, 1, 1);
            // A chained assignment that zeroes both local position and local rotation.
            _player.transform.localPosition = _player.transform.localEulerAngles = Vector3.zero;
            // Hidden until the appearance time passes in TimingEnumerator, which then turns it on
            // and fires its animation.
            _player.SetActive(false);

            // Line breaks in the localized name become spaces and double spaces are collapsed, so
            // the name fits on one line.
            _characterName.SetText(Localization.Get(charName).Replace('\n', ' ').Replace("  ", " "));
            // The name starts transparent; the window's tween is expected to fade it in when the
            // character appears.
            _characterName.GetComponent<UILabel>().alpha = 0;
        }

        /// <summary>
        /// закрывает окно
        /// </summary>
        public void OnClose()
        {
            StopAllCoroutines();

            // The character object is parented under this window, so it is destroyed here rather
            // than left behind in the UI.
            DestroyImmediate(_player);
            _characterName.gameObject.SetActive(false);
            HideView.Dispatch();
        }

        /// <summary>
        /// показывает/скрывает кнопку "поделиться
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public void SwitchShareBtn(bool enable)
        {
            _shareBtn.gameObject.SetActive(enable);
        }

        /// <summary>
        /// обрабатывает тап во время отоброжения данного окна (тап приоритетнее любого таймера)
        /// </summary>
        public void OnTouch()
        {
            // The first tap only shows the continue prompt early. A tap only closes the window
            // once the prompt object is active.
            if (_tapToContinueObj.activeSelf == false)
            {
                // This does not set the prompt active itself; it relies on the prompt's tween to
                // do it. Until the tween does, further taps keep replaying it.
                ActivateContinue();
            }
            else
            {
                OnClose();
            }
        }

        private IEnumerator TimingEnumerator()
        {
            if (_tapToContinueObj != null)
                _tapToContinueObj.SetActive(false);

            float time = 0;

            while (enabled)
            {
                // Runs once: after it fires, the player is active and the condition stays false.
                if (_player.activeSelf == false && time > _characterAppearanceTime)
                {
                    _player.SetActive(true);
                    _player.GetComponent<Animator>().SetTrigger("newChar");
                    GetComponent<UIPlayTween>().PlayForward();
                }

                // ожидание добавления "таба" для продолжения
                if (_tapToContinueObj.activeInHierarchy == false && time > _timeContinueActive)
                {
                    ActivateContinue();
                    break;
                }

                time += Period;

                yield return new WaitForSeconds(Period);
            }
        }

        /// <summary>
        /// включает возможность продолжить ツ
        /// </summary>
        private void ActivateContinue()
        {
            // The prompt object must carry a UIPlayTween; without one this throws.
            var tween = _tapToContinueObj.GetComponent<UIPlayTween>();
            tween.PlayForward();
        }

        public void ShowContestMultiplier(uint contestMultiplier)
        {
            _contestMultiplierCount.SetText(contestMultiplier);
        }

        #endregion
    }
}
