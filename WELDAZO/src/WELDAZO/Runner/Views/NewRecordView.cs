using System;
using System.Collections;
using System.Collections.Generic;

using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Utility;
using UnityEngine;


namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// New high-score screen. Over a fixed timeline it counts the score up from zero, shows
    /// effects, then allows continuing. Init sets the score and character and must run before
    /// Start, which starts the timeline.
    /// </summary>
    public class NewRecordView : FocusableUiView
    {
        #region serialized

        /// <summary>
        /// кнопка "поделиться"
        /// </summary>
		[SerializeField]
        private UIButton _shareBtn;

        /// <summary>
        /// объект с надписью о продолжении тапом
        /// </summary>
		[SerializeField]
        [Header("ссылки на компоненты")]
        [Tooltip("объект с надписью о продолжении тапом")]
        private GameObject _tapToContinueObj;

        /// <summary>
        /// объект с надписью и эффектом голограммы нового рекорда
        /// </summary>
        [SerializeField]
        [Tooltip("объект с надписью и эффектом голограммы нового рекорда")]
        private GameObject _newRecordObj;

        /// <summary>
        /// текстовый компоннет, отображающий количество очков
        /// </summary>
        [Tooltip("текстовый компоннет, отображающий количество очков")]
        [SerializeField]
        private UILabel _scoreText;

        /// <summary>
        /// объект с эффектом вспышки на очке ;)
        /// </summary>
        [Tooltip("объект с эффектом вспышки на очке ;)")]
        [SerializeField]
        private GameObject _scoreFlashEffect;

        /// <summary>
        /// объект с эффектом перспективы
        /// </summary>
		[Tooltip("объект с эффектом перспективы")]
        [SerializeField]
        private GameObject _perspectiveEffect;

        /// <summary>
        /// объект, по козиции которого монтируется игрок (на UI)
        /// </summary>
		[Tooltip("объект, по козиции которого монтируется игрок")]
        [SerializeField]
        private Transform _playerMountPoint;

		/// <summary>
		/// x is the time the perspective effect turns on and y the time it turns off, in seconds
		/// from the start of the window.
		/// </summary>
		[SerializeField, Header("настройка таймингов")]
        /// <summary>
        /// промежуток времени (от/до), в течении которого показывается эффект перспективы (сек)
        /// </summary>
		[Tooltip("промежуток времени (от/до), в течении которого показывается эффект перспективы (сек)")]
        private Vector2 _timePerspectiveFX = new Vector2(0, 3);

        /// <summary>
        /// промежуток времени (от/до), в течении которго идет пересчет очков (сек)
        /// </summary>
		[Tooltip("промежуток времени (от/до), в течении которго идет пересчет очков (сек)")]
		[SerializeField]
        private Vector2 _timeScoreCount = new Vector2(0, 3);

        /// <summary>
        /// время от старта работы окна, через которое произойдет вспышка на очке ;) (сек)
        /// </summary>
		[Tooltip("время от старта работы окна, через которое произойдет вспышка на очке ;) (сек)")]
		[SerializeField, Range(0, 10)]
        private float _timeScoreFlashFXActive = 3;

        /// <summary>
        /// время от старта работы окна, через которое произойдет появление надписи New Record (сек)
        /// </summary>
		[Tooltip("время от старта работы окна, через которое произойдет появление надписи New Record (сек)")]
		[SerializeField, Range(0, 10)]
        private float _timeNewRecordActive = 3;

        /// <summary>
        /// время от старта работы окна, через которое поизойдет появление надписи о продолжении (сек) и стане возможным само продолжение
        /// </summary>
		[Tooltip("время от старта работы окна, через которое поизойдет появление надписи о продолжении (сек) и стане возможным само продолжение")]
		[SerializeField, Range(0, 10)]
        private float _timeContinueActive = 3;

        #endregion

        #region events

        public event Action CountCoins;
        public event Action ShareBtnClicked;
        private int _score;
        private GameObject _player;
        private bool _isScoreCountSoundPlaying;

        /// <summary>
        /// Write-only edge detector. CountCoins fires only when the value goes from false to true,
        /// not on every step of the count-up.
        /// </summary>
        private bool IsScoreCountSoundPlaying
        {
            set
            {
                if (_isScoreCountSoundPlaying == value)
                {
                    return;
                }
                _isScoreCountSoundPlaying = value;
                if (value)
                {
                    CountCoins.Dispatch();
                }
            }
        }

        #endregion

        public override bool IsFullScreen
        {
            get { return true; }
        }

        protected override bool HasStandartCameraDisablerBehavior { get { return true; } }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            // No focusable buttons; the window is driven only by submit.
            get { yield break; }
        }

        protected override void Start()
        {
            base.Start();

            if (_perspectiveEffect == null)
            {
                Debug.LogError("Can't find PerspectiveEffect");
            }

            if (_scoreFlashEffect == null)
            {
                Debug.LogError("Can't find ScoreFlashEffect");
            }

            if (_newRecordObj == null)
            {
                Debug.LogError("Can't find NewRecordObj");
            }

            if (_tapToContinueObj == null)
            {
                Debug.LogError("Can't find TapToContinueObj");
            }

            if (_scoreText == null)
            {
                Debug.LogError("Can't find ScoreText");
            }

            StartCoroutine(TimingEnumerator());
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        /// <summary>
        /// Submit is ignored while the continue prompt exists but is hidden. If no prompt is
        /// assigned, submit always goes through.
        /// </summary>
        public override void OnSubmit()
        {
            if (_tapToContinueObj != null)
            {
                if (_tapToContinueObj.activeSelf)
                {
                    base.OnSubmit();
                }
            }
            else
            {
                base.OnSubmit();
            }
        }

        #region index

        /// <summary>
        /// Initiates window with new score param.
        /// </summary>
        /// <param name="score">So score.</param>
        public void Init(int score, GameObject player)
        {
            if (player == null)
                throw new ArgumentNullException("player");

            _score = score;

            _player = player;
            _player.transform.SetParent(_playerMountPoint);
            _player.transform.localScale = new Vector3(1, 1, 1);
            _player.transform.localPosition = _player.transform.localEulerAngles = Vector3.zero;

            var animator = _player.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetTrigger("record");
            }
        }

        private IEnumerator TimingEnumerator()
        {
            if (_perspectiveEffect != null)
                _perspectiveEffect.SetActive(false);

            if (_scoreFlashEffect != null)
                _scoreFlashEffect.SetActive(false);

            if (_newRecordObj != null)
                _newRecordObj.SetActive(false);

            if (_tapToContinueObj != null)
                _tapToContinueObj.SetActive(false);


            // Like NewCharacterView, time advances by a fixed step per loop, not by the real time
            // elapsed.
            var period = 1f / 30f; // 30 fps
            var time = 0f;

            // Length of the count-up. If y equals x the division below would be by zero, but that
            // branch needs x <= time < y, so it never runs in that case.
            var scoreCountPeriod = _timeScoreCount.y - _timeScoreCount.x;

            // Both end strings are built once so the loop does not rebuild them each step.
            // Thousands are separated by a space.
            var oScore = 0.ToString();
            var fullScore = StringDisplay.GetStringWithSeparator(_score, " ");

            while (enabled)
            {
                // ожидание выключения эффекта перспективы 
                if (_perspectiveEffect != null)
                {
                    if (_perspectiveEffect.activeInHierarchy && time > _timePerspectiveFX.y)
                    {
                        _perspectiveEffect.SetActive(false);
                    }
                    else
                        if (_perspectiveEffect.activeInHierarchy == false && time > _timePerspectiveFX.x && time < _timeContinueActive)
                    {
                        _perspectiveEffect.SetActive(true);
                    }
                }

                // ожидание вспышки на очке ;)
                if (_scoreFlashEffect != null && _scoreFlashEffect.activeInHierarchy == false && time > _timeScoreFlashFXActive)
                {
                    _scoreFlashEffect.SetActive(true);
                }

                // ожидание надписи о новом результате
                if (_newRecordObj != null && _newRecordObj.activeInHierarchy == false && time > _timeNewRecordActive)
                {
                    _newRecordObj.SetActive(true);
                }

                // ожидание откровения)) - появление надписи о продолжении
                if (_tapToContinueObj != null && _tapToContinueObj.activeInHierarchy == false && time > _timeContinueActive)
                {
                    _tapToContinueObj.SetActive(true);
                }

                // пересчет очков ;)
                if (_scoreText != null)
                {
                    if (time < _timeScoreCount.x)
                    {
                        _scoreText.text = oScore;
                        IsScoreCountSoundPlaying = false;
                    }
                    else
                    {
                        if (time < _timeScoreCount.y)
                        {
                            // Linear count-up. For example, with score 1000, x = 0, y = 3 and time
                            // 1.5, this shows 1000 * (1 - 1.5/3) = 500. The cast truncates toward
                            // zero.
                            _scoreText.text = StringDisplay.GetStringWithSeparator(
                                (int)(_score * (1 - (_timeScoreCount.y - time) / scoreCountPeriod)), " ");
                            IsScoreCountSoundPlaying = true;
                        }
                        else
                        {
                            _scoreText.text = fullScore;
                            IsScoreCountSoundPlaying = false;
                        }
                    }
                }

                time += period;

                yield return new WaitForSeconds(period);
            }
        }

        /// <summary>
        /// показывает/скрывает кнопку "поделиться
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public void SwitchShareBtn(bool enable)
        {
            _shareBtn.gameObject.SetActive(enable);
        }

        protected override void Awake()
        {
            base.Awake();
            _shareBtn.onClick.Add(new EventDelegate(() => ShareBtnClicked.Dispatch()));
        }

        /// <summary>
        /// вызывается в начале эффекта показа кнопки "поделиться" - для срабатывания эффекта (см. логику и параметры твинера с префаба окна рекорда)
        /// </summary>
        public void OnShareBtnShowed()
        {
            _shareBtn.defaultColor = _shareBtn.GetComponent<UISprite>().color;
        }

        #endregion
    }
}
