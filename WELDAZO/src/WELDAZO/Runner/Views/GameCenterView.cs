using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.FX;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Shop view; _panels, _tabs, _teamCategoriesHeaders and _teamCategoriesGrids are indexed in
    /// parallel, with index 0 the character panel and index 1 the team panel.
    /// </summary>
    public class GameCenterView : FocusableUiView
    {
        /// <summary>
        /// Pose-transition animator state name; the two placeholders are filled with consecutive
        /// values of AnimationNum, which cycles 1..4.
        /// </summary>
        private const string AnimationNameTemplate = "Shop_pose0{0}To0{1}";

        /// <summary>
        /// Card grid of the character panel; it needs UITable, UIWidget and UICenterOnChild
        /// components and a parent UIScrollView, which the methods below look up on it.
        /// </summary>
        [SerializeField] public GameObject _charactersGrid;
        [SerializeField] public GameObject _scootersGrid;
        /// <summary>
        /// Holds one button per character model, for every character; UpdateUniformsGrid shows only
        /// those of the displayed character.
        /// </summary>
        [SerializeField] public GameObject _uniformsGrid;

        [SerializeField] private UITable _teamTable;
        /// <summary>
        /// Panel roots; index 0 is the character panel and index 1 the team panel, and _tabs must
        /// have at least as many entries as this array.
        /// </summary>
        [SerializeField] private GameObject[] _panels = new GameObject[0];
        /// <summary>
        /// Headers and grids are used pairwise by FillTeam, one pair per distinct category, up to
        /// six.
        /// </summary>
        [SerializeField] private GameObject[] _teamCategoriesHeaders = new GameObject[0];
        [SerializeField] private GameObject[] _teamCategoriesGrids = new GameObject[0];

        [SerializeField] private GameObject _moneyPanelPrefab;    
        [SerializeField] private Transform _moneyPanelMountpoint;

        [SerializeField] private Transform _characterMountpoint;

        [SerializeField] private Transform _scooterMountpoint;

        [SerializeField] private GameObject _characterCardPrefab;
        [SerializeField] private GameObject _teamCharacterCardPrefab;
        [SerializeField] private GameObject _emptyCardPrefab;
        [SerializeField] private GameObject _scooterCardPrefab;
        [SerializeField] private GameObject _uniformButtonPrefab;
        [SerializeField] private GameObject _teamCategoryPrefab;

        [SerializeField] private UILabel _characterNameLabel;

        [SerializeField] private GameObject _contestMultiplierUnlockedLabel;
        [SerializeField] private GameObject _contestMultiplierLockedLabel;
        [SerializeField] private GameObject _contestTeamBallFX;
        [SerializeField] private UILabel _contestTeamMultiplierCount;
        [SerializeField] private GameObject _contestMultiplierPanel;

        [SerializeField] private UILabel _scooterNameLabel;

        [SerializeField] private UIToggle[] _tabs = new UIToggle[0];

        [SerializeField] private CharacterButton _characterSelectButton;
        [SerializeField] private CharacterButton _scooterSelectButton;

        [SerializeField] private GameObject[] _buttons = new GameObject[0];
        [SerializeField] private RuntimeAnimatorController _scooterAnimator;

        /// <summary>
        /// True from OnEnable until the opening finishes; while set, grid-centering callbacks are
        /// ignored.
        /// </summary>
        private bool _isShowing;
        /// <summary>
        /// Set on cancel or disable so late centering callbacks and the shop button do nothing
        /// while the view closes.
        /// </summary>
        private bool _isHiding;
        /// <summary>
        /// Set by OnFbUnlock so the next LazyEnable centers on _fbUnlockChar instead of the
        /// selected character.
        /// </summary>
        private bool _fromFb;

        private uint _contestMultiplier;
        /// <summary>
        /// Character name → uniform id → the model GameObject shown on the mountpoint; at most one
        /// of these models is meant to be active at a time.
        /// </summary>
        private Dictionary<string, Dictionary<string, GameObject>> _charactersData;
        /// <summary>
        /// Only characters that also have models in _charactersData, keyed by name.
        /// </summary>
        private Dictionary<string, Character> _charactersInfo;
        private List<Uniform> _uniformInfo;

        private Dictionary<string, GameObject> _scooters;
        private IInventory _inventory;
        private Collections _collections;

        /// <summary>
        /// Character and uniform currently shown on the mountpoint, which can differ from the
        /// inventory's selected pair while the user browses.
        /// </summary>
        private string _displayedCharacter;
        private string _displayedUniform;
        private string _displayedScooter;

        /// <summary>
        /// Character (First) and uniform (Second) to center on after a Facebook unlock.
        /// </summary>
        private Tuple<string, string> _fbUnlockChar;

        /// <summary>
        /// Set when a character switch is requested; CharacterSwitchTween clears it, so one request
        /// finishes at most one switch even if the tween callback fires again.
        /// </summary>
        private bool _characterSwitchTweenDirection;
        /// <summary>
        /// When true, the next character change skips the reverse "out" tween and swaps the model
        /// at once.
        /// </summary>
        private bool _skipNextInAnimation;
        /// <summary>
        /// Set when the view is re-enabled with the team panel open, so the next Me tab click runs
        /// the full LazyEnable instead of a light refresh.
        /// </summary>
        private bool _viewReopened;

        /// <summary>
        /// Next pose number for the animator; read only through AnimationNum, which wraps it back
        /// into 1..4.
        /// </summary>
        private int _nextAnimationNum = 1;
        /// <summary>
        /// Every card created in the team panel, kept for UpdateTeam to refresh in place.
        /// </summary>
        private readonly List<CharacterData> _teamCharactersData = new List<CharacterData>();
        /// <summary>
        /// Category → header label showing "unlocked/total" for that category.
        /// </summary>
        private readonly Dictionary<string, UILabel> _categoriesCounters = new Dictionary<string, UILabel>();

        private bool _contestEnabled;

        private MoneyPanelView _moneyPanel;

        public event Action<string, string> SelectedCharacterChanged;
        public event Action<string> SelectedScooterChanged;
        public event Action<Character, Uniform> BuyUniformRequested;
        public event Action TabMeClicked;
        public event Action TabTeamClicked;
        public event Action FbUnlock;

        public string DisplayedCharacter { get { return _displayedCharacter; } }

        /// <summary>
        /// Getter wraps values above 4 back to 1, so FinishSetDisplayedCharacter's "AnimationNum++,
        /// AnimationNum" yields 1→2, 2→3, 3→4, then 4→1: with the field at 4 the first read gives 4
        /// and stores 5, and the second read sees 5 and wraps it to 1.
        /// </summary>
        private int AnimationNum
        {
            get
            {
                _nextAnimationNum = _nextAnimationNum > 4 ? 1 : _nextAnimationNum;
                return _nextAnimationNum;
            }
            set
            {
                _nextAnimationNum = value;
            }
        }

        public override bool IsFullScreen { get { return true; } }
        protected override bool HasStandartCameraDisablerBehavior { get { return true; } }

        /// <summary>
        /// Tabs come first, then every UIButton below this view, including inactive ones, so
        /// EnableButtons also reaches buttons in hidden panels.
        /// </summary>
        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get
            {
                foreach (var toggle in _tabs)
                    yield return toggle;
                foreach (var button in GetComponentsInChildren<UIButton>(true))
                    yield return button;
            }
        }

        /// <summary>
        /// Show and Hide subscribe and unsubscribe the money panel's plus button as a pair, so the
        /// handler is attached once per time the view is shown.
        /// </summary>
        public override void Show()
        {
            _moneyPanel.PlusButtonClick += MoneyPanelOnPlusButtonClick;
            base.Show();
        }

        /// <summary>
        /// Toggles both the widget component and any 2D collider, so a disabled button also stops
        /// receiving clicks.
        /// </summary>
        public void EnableButtons(bool enable)
        {
            foreach (var button in Buttons)
            {
                button.enabled = enable;
                Collider2D col = button.GetComponent<Collider2D>();
                if (col != null)
                    col.enabled = enable;
            }
        }

        public override void Hide(IEnumerator hideCoroutine)
        {
            _moneyPanel.PlusButtonClick -= MoneyPanelOnPlusButtonClick;

            base.Hide(hideCoroutine);
        }

        /// <summary>
        /// Closing resets the team scroll, hides pending model switches and re-centers the grid on
        /// the selected character, so the next opening starts on the equipped character; _isHiding
        /// is set first so that re-centering does not trigger OnShopGridCentered.
        /// </summary>
        public override void OnCancel()
        {
            _isHiding = true;
            _teamTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();

            CancelCharacterSwitch();

            CenterOnCharacterCard(_inventory.SelectedCharacter);
            base.OnCancel();
        }

        protected override void OnShowFinished()
        {
            // The team contest effect is shown only after the opening animation finishes and is
            // hidden again in OnStartHiding.
            if (_contestEnabled)
                _contestTeamBallFX.SetActive(true);

            // Undoes the grid fade from MoneyPanelOnPlusButtonClick.
            _charactersGrid.GetComponent<UIWidget>().alpha = 1;

            base.OnShowFinished();
            // Restores the flag that the plus button set to false, re-enabling buttons unless
            // another flag still holds false.
            _isButtonsEnableFlag.Value = true;
            _isShowing = false;
        }

        /// <summary>
        /// Restores the state the previous close left behind: the Me panel gets a full deferred
        /// setup through LazyEnable, while the team panel only refreshes its counters and marks the
        /// view as reopened.
        /// </summary>
        protected override void OnEnable()
        {
            StartHiding += OnStartHiding;

            _isHiding = false;
            _isShowing = true;
            CurrState = State.Opening;

            _characterSelectButton.SetSelected();
            _uniformsGrid.SetActive(false);
            _characterNameLabel.enabled = false;

            // The card grid's parent is moved to the "GUI_Topmost" layer on every enable.
            NGUITools.SetLayer(_charactersGrid.transform.parent.gameObject, LayerMask.NameToLayer("GUI_Topmost"));
            if (_panels[0].activeSelf)
            {
                StartCoroutine(LazyEnable());
            }
            else if (_panels[1].activeSelf)
            {
                _viewReopened = true;
                StartCoroutine(LazyTeamUpdate());
            }

            // Re-applies tab and panel state for whichever panel is active, which also forces that
            // panel's alpha back to 1.
            for (int i = 0; i < _panels.Length; ++i)
            {
                if (_panels[i].activeSelf)
                {
                    SwitchToPanel(i);
                }
            }

            EnableButtons(true);
        }

        protected override void OnDisable()
        {
            StartHiding -= OnStartHiding;

            _isHiding = true;
            _isShowing = false;

            // Flags still held by DisableButtonsWhileAnimating are disposed here and the money
            // panel made touchable again, so an unfinished half-second wait cannot keep buttons or
            // the money panel locked after the view closes.
            if (_animatingFlags.Count > 0)
            {
                foreach (var flag in _animatingFlags)
                    flag.Dispose();
                _animatingFlags.Clear();
                _moneyPanel.SetTouchable(true);
            }

            base.OnDisable();
        }

        protected void OnStartHiding(BaseUIView baseView)
        {
            if (_contestEnabled)
                _contestTeamBallFX.SetActive(false);
        }

        protected override void EnableButtonsActions(bool enable)
        {
            EnableButtons(enable);
        }

        /// <summary>
        /// The money panel is created before base.Awake; if the prefab has no MoneyPanelView, Awake
        /// stops early and neither base initialization nor _isButtonsEnableFlag are set up.
        /// </summary>
        protected override void Awake()
        {
            _moneyPanel = GameObjectUtils.InstantiatePrefab(_moneyPanelPrefab, _moneyPanelMountpoint)
                                         .GetComponent<MoneyPanelView>();
            if (_moneyPanel == null)
                return;

            _moneyPanel.Owner = this;
            _moneyPanel.HidePlus = false;
            
            base.Awake();

            // Long-lived flag that starts true; only the plus button and OnShowFinished change it.
            _isButtonsEnableFlag = new ButtonsEnableBoolFlag(x => IsButtonsEnabled = x, true);
        }

        private ButtonsEnableBoolFlag _isButtonsEnableFlag;

        /// <summary>
        /// Pending tween callbacks are dropped on any focus change, so a half-finished character
        /// switch is abandoned; regaining focus re-centers the grid, resets the team scroll and, on
        /// the Me panel, re-shows the displayed model.
        /// </summary>
        protected override IEnumerator OnApplicationFocus(bool focus)
        {
            _characterMountpoint.GetComponent<UITweener>().onFinished.Clear();
            if (focus)
            {
                _charactersGrid.GetComponent<UICenterOnChild>().Recenter();
                _teamTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
                if (_panels[0].activeSelf)
                    StartCoroutine(LazyCharacterUpdate());
            }
            return base.OnApplicationFocus(focus);
        }

        /// <summary>
        /// Must run once after Awake. Every key in charactersObjects must also be in
        /// characters.AvailableCharacters, because FillCharactersGrid and the team code look each
        /// name up in _charactersInfo.
        /// </summary>
        public void Init(Dictionary<string, Dictionary<string, GameObject>> charactersObjects, ICharacters characters,
            IInventory inventory, Collections collections, Tuple<string, string> fbUnlock)
        {
            _fbUnlockChar = fbUnlock;

            _charactersData = charactersObjects;
            // Keeps only available characters that have models, keyed by name.
            _charactersInfo = characters.AvailableCharacters
                .Where(c => charactersObjects.ContainsKey(c.Name))
                .ToDictionary(c => (string)c.Name);
            _uniformInfo = characters.AvailableUniforms;
            _inventory = inventory;
            _collections = collections;

            FillCharactersGrid();
            // Shows the equipped character and uniform first; the cards are then refreshed with
            // that displayed pair.
            SetDisplayedCharacter(inventory.SelectedCharacter, inventory.SelectedUniform);
            UpdateCharactersCards();

            FillTeam();
            // FillTeam needs panel 1 active to build its grids; deactivating it afterwards leaves
            // the character panel as the starting one.
            _panels[1].SetActive(false);
        }

        /// <summary>
        /// Raises FbUnlock and marks the next LazyEnable to center on _fbUnlockChar.
        /// </summary>
        public void OnFbUnlock()
        {
            _fromFb = true;
            FbUnlock.Dispatch();
        }

        /// <summary>
        /// Acts as a click on the card of the displayed character and uniform; ignored while the
        /// view is closing.
        /// </summary>
        public void OnShopButtonClick()
        {
            if (_isHiding)
                return;

            CharacterCardClick(_displayedCharacter, _displayedUniform);
        }

        /// <summary>
        /// Does nothing if the pair is already equipped. A uniform counts as usable when it is
        /// unlocked and it is either the character's first (default) uniform or the character
        /// itself is unlocked; usable pairs raise SelectedCharacterChanged, others raise
        /// BuyUniformRequested with the character and the matching Uniform.
        /// </summary>
        public void CharacterCardClick(string charName, string uniformName)
        {
            if (_inventory.SelectedCharacter == charName && _inventory.SelectedUniform == uniformName)
                return;
            var charInfo = _charactersInfo[charName];

            // The default uniform is the first entry of the character's Uniforms list; IndexOf
            // returns -1 for an unknown id, so that case is treated as non-default.
            bool isDefaultUniform = charInfo.Uniforms.ToList().IndexOf(uniformName) == 0;
            bool isUnlocked = _inventory.IsUniformUnlocked(uniformName)
                    && (isDefaultUniform || _inventory.IsCharacterUnlocked(charName));

            if (isUnlocked)
            {
                SelectedCharacterChanged.Dispatch(charName, uniformName);
            }
            else
            {
                var uniform = _uniformInfo.Find(u => u.Id == uniformName);
                BuyUniformRequested.Dispatch(charInfo, uniform);
            }
        }

        /// <summary>
        /// Writes the new selection into the inventory, then refreshes the character cards, the
        /// uniform strip, the select button and the team counters from it.
        /// </summary>
        public void UpdateSelectedCharacter(string character, string uniform)
        {
            _inventory.SelectedCharacter = character;
            _inventory.SelectedUniform = uniform;

            UpdateCharactersCards();
            UpdateTeam();
        }

        /// <summary>
        /// Each card's selected state, avatar and lock badge is recomputed from the inventory; the
        /// centered card is highlighted one frame later by LazyHighlight.
        /// </summary>
        public void UpdateCharactersCards()
        {
            UpdateUniformsGrid(_displayedCharacter);
            UpdateCharactersButton();

            var grid = _charactersGrid.GetComponent<UITable>();
            var children = grid.GetChildList();
            var support = children.Select(character => character.GetComponent<CharacterData>());
            foreach (var child in support)
            {
                child.Selected = child.Character.Name == _inventory.SelectedCharacter;
                child.SetAvatar(child.Character.Avatar);
                UpdateCharacterData(child);
            }

            StartCoroutine(LazyHighlight());
        }

        /// <summary>
        /// Same character with another uniform, so SetDisplayedCharacter takes its immediate swap
        /// path without a tween.
        /// </summary>
        public void SwitchUniform(UniformData uniform)
        {
            SetDisplayedCharacter(_displayedCharacter, uniform.Name);
        }

        /// <summary>
        /// Ignored when the Me panel is already active. After a reopen on the team panel the full
        /// LazyEnable runs; otherwise LazyCharacterUpdate re-shows the model that OnTabTeamClicked
        /// hid.
        /// </summary>
        public void OnTabMeClicked()
        {
            if (_panels[0].activeSelf)
                return;
            SwitchToPanel(0);
            _characterSelectButton.SetSelected();
            _uniformsGrid.SetActive(false);
            _characterNameLabel.enabled = false;

            if (_viewReopened)
            {
                _viewReopened = false;
                StartCoroutine(LazyEnable());
            }
            else
            {
                StartCoroutine(LazyCharacterUpdate());
            }
            TabMeClicked.Dispatch();
        }

        /// <summary>
        /// Hides the displayed model and rewinds the mountpoint tween before showing the team
        /// panel, then refreshes its counters a frame later.
        /// </summary>
        public void OnTabTeamClicked()
        {
            if (_panels[1].activeSelf)
                return;

            // Clears the skip flag so a switch left pending from the Me panel does not skip the
            // tween of the next unrelated switch.
            _skipNextInAnimation = false;
            CancelCharacterSwitch();
            _characterMountpoint.GetComponent<UITweener>().ResetToBeginning();

            _panels[1].GetComponent<UIPanel>().alpha = 0;
            _panels[1].SetActive(true);
            _teamTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            StartCoroutine(LazyTeamUpdate());
            SwitchToPanel(1);
            TabTeamClicked.Dispatch();
        }

        /// <summary>
        /// Exactly one tab is checked and one panel active; the chosen panel is forced to full
        /// alpha, undoing the zero alpha set by OnTabTeamClicked or LazyEnable.
        /// </summary>
        public void SwitchToPanel(int i)
        {
            for (int j = 0; j < _panels.Length; j++)
            {
                _tabs[j].Set(i == j);
                _panels[j].SetActive(i == j);
                if (i == j)
                    _panels[j].GetComponent<UIPanel>().alpha = 1;
            }
        }

        /// <summary>
        /// Fades out the character grid and disables every button through the long-lived flag; both
        /// are restored only in OnShowFinished.
        /// </summary>
        private void MoneyPanelOnPlusButtonClick()
        {
            _charactersGrid.GetComponent<UIWidget>().alpha = 0;
            _isButtonsEnableFlag.Value = false;
        }

        /// <summary>
        /// With fromTeam set and the equipped character requested, the equipped uniform is shown
        /// instead of the one passed in. The skip flag makes SetDisplayedCharacter swap the model
        /// without the reverse tween, and the forward tween then brings the model in.
        /// </summary>
        public void CenterOnCharacter(string character, string uniform, bool fromTeam = false)
        {
            if (fromTeam && character == _inventory.SelectedCharacter)
                uniform = _inventory.SelectedUniform;

            _skipNextInAnimation = true;
            CenterOnCharacterCard(character);
            SetDisplayedCharacter(character, uniform);

            _characterMountpoint.GetComponent<UITweener>().PlayForward();
        }

        /// <summary>
        /// Plays every card's "CardCentered" tween in reverse and only the given card's forward;
        /// every card must carry a UIPlayTween in that group, or First throws.
        /// </summary>
        public void HighlightCenteredCard(Transform centeredCharacter)
        {
            foreach (var card in _charactersGrid.GetComponent<UITable>().GetChildList())
            {
                card.GetComponents<UIPlayTween>()
                    .First(tween => tween.tweenGroupName == "CardCentered")
                    .PlayReverse();
            }
            centeredCharacter.GetComponents<UIPlayTween>()
                                .First(tween => tween.tweenGroupName == "CardCentered")
                                .PlayForward();
        }

        /// <summary>
        /// Scans the grid for the card whose character name matches and snaps the scroll view to
        /// it.
        /// </summary>
        private void CenterOnCharacterCard(string charName)
        {
            foreach (var card in _charactersGrid.GetComponent<UITable>().GetChildList())
            {
                if (card.gameObject.GetComponent<CharacterData>().Character.Name == charName)
                {
                    CenterOn(card);
                    HighlightCenteredCard(card);
                }
            }
        }

        /// <summary>
        /// Moves the scroll panel so the target sits at the panel's world center. The offset
        /// between target and center is measured in panel-local space, axes the view cannot scroll
        /// along are zeroed, and the panel is shifted by -offset while its clip offset moves by
        /// +offset, so the visible window follows the move; UICenterOnChild then recenters from the
        /// new position.
        /// </summary>
        private void CenterOn(Transform target)
        {
            var scrollView = _charactersGrid.GetComponentInParent<UIScrollView>();

            // Panel corners 0 and 2 are opposite corners, so their mean is the panel's world
            // center.
            var corners = scrollView.panel.worldCorners;
            var worldCenter = (corners[2] + corners[0]) * 0.5f;

            if (target == null || scrollView == null || scrollView.panel == null)
                return;

            var panelCachedTransform = scrollView.panel.cachedTransform;
            var wv = panelCachedTransform.InverseTransformPoint(target.position);
            var cv = panelCachedTransform.InverseTransformPoint(worldCenter);
            var offset = wv - cv;

            // Zeroing the fixed axis keeps, for example, a horizontal-only grid from shifting
            // vertically.
            if (!scrollView.canMoveHorizontally)
                offset.x = 0f;

            if (!scrollView.canMoveVertically)
                offset.y = 0f;

            offset.z = 0f;
            panelCachedTransform.localPosition -= offset;

            Vector4 co = scrollView.panel.clipOffset;
            co.x += offset.x;
            co.y += offset.y;
            scrollView.panel.clipOffset = co;

            _charactersGrid.GetComponent<UICenterOnChild>().Recenter();
        }

        /// <summary>
        /// Hides both the displayed model and the equipped one, rewinds the mountpoint tween and
        /// drops any queued CharacterSwitchTween callback; _displayedCharacter and
        /// _displayedUniform are left unchanged.
        /// </summary>
        private void CancelCharacterSwitch()
        {
            var uiTween = _characterMountpoint.GetComponent<UITweener>();
            _charactersData[_displayedCharacter][_displayedUniform].SetActive(false);
            _charactersData[_inventory.SelectedCharacter][_inventory.SelectedUniform].SetActive(false);
            uiTween.ResetToBeginning();
            uiTween.onFinished.Clear();
        }

        /// <summary>
        /// Builds one card per entry of _charactersData and one uniform button per model; every
        /// model is parented to the mountpoint and deactivated, and every uniform button goes into
        /// the single _uniformsGrid, tagged with its character so UpdateUniformsGrid can filter it.
        /// </summary>
        private void FillCharactersGrid()
        {
            int i = 0;
            foreach (var row in _charactersData)
            {
                GameObject characterCard = NGUITools.AddChild(_charactersGrid, _characterCardPrefab);
                // Cards and uniform buttons are named by their creation index within the character
                // or character's uniform list.
                characterCard.name = (i++).ToString();

                var characterData = characterCard.GetComponent<CharacterData>();
                characterData.Character = _charactersInfo[row.Key];
                characterData.Selected = characterData.Character.Name == _inventory.SelectedCharacter;
                characterData.View = this;

                int j = 0;
                foreach (var characterObject in row.Value)
                {
                    characterObject.Value.SetActive(false);
                    AttachCharacterToMountpoint(characterObject.Value, _characterMountpoint);

                    // The uniform id must exist in _uniformInfo, because its colors and detail
                    // icon are read below.
                    var uniform = _uniformInfo.Find(u => u.Id == characterObject.Key);
                    GameObject uniformButton = NGUITools.AddChild(_uniformsGrid, _uniformButtonPrefab);
                    uniformButton.SetActive(false);
                    uniformButton.name = (j++).ToString();
                    var uniformData = uniformButton.GetComponent<UniformData>();
                    uniformData.Name = characterObject.Key;
                    uniformData.Character = row.Key;
                    uniformData.View = this;
                    uniformData.Icon.color = uniform.IconColor;

                    // The icon child named by the uniform's IconDetail is optional; when present
                    // it is tinted with PartColor and shown.
                    var icon = uniformData.Icon.gameObject.FindChild(uniform.IconDetail);
                    if (icon)
                    {
                        icon.GetComponent<UISprite>().color = uniform.PartColor;
                        icon.SetActive(true);
                    }
                }
            }

            var characters = _charactersGrid.GetComponent<UICenterOnChild>();
            // Removing before adding keeps exactly one handler of each even if this runs again.
            characters.onFinished -= OnShopGridCentered;
            characters.onFinished += OnShopGridCentered;
            characters.onCenter -= OnShopGridCenter;
            characters.onCenter += OnShopGridCenter;
            characters.Recenter();

            // Any user drag marks the grid as not centered, so the next centering finish is
            // treated as a user choice in OnShopGridCentered.
            _charactersGrid.GetComponentInParent<UIScrollView>().onDragStarted += () => _gridCentered = false;

            StartCoroutine(LazyCharactersReposition());
        }

        /// <summary>
        /// True once the latest centering has been handled; only a drag resets it.
        /// </summary>
        private bool _gridCentered = true;

        /// <summary>
        /// The table is repositioned one frame after the cards are added, with buttons disabled
        /// during that frame.
        /// </summary>
        private IEnumerator LazyCharactersReposition()
        {
            using (new ButtonsEnableBoolFlag(x => IsButtonsEnabled = x))
            {
                yield return null;

                _charactersGrid.GetComponent<UITable>().Reposition();
            }
        }

        /// <summary>
        /// Waits one frame so UICenterOnChild has a centered object before highlighting it.
        /// </summary>
        private IEnumerator LazyHighlight()
        {
            using (new ButtonsEnableBoolFlag(x => IsButtonsEnabled = x))
            {
                yield return null;

                var centeredCharacter = _charactersGrid.GetComponent<UICenterOnChild>()
                                                    .centeredObject.GetComponent<CharacterData>();
                HighlightCenteredCard(centeredCharacter.transform);
            }
        }

        /// <summary>
        /// Full opening of the character panel, spread over two frames with buttons disabled: the
        /// grid panel is hidden, then the model tween, uniform strip and name label come in, and on
        /// the next frame the view centers on the Facebook-unlocked character if OnFbUnlock ran,
        /// otherwise on the equipped one.
        /// </summary>
        private IEnumerator LazyEnable()
        {
            using (new ButtonsEnableBoolFlag(x => IsButtonsEnabled = x))
            {
                _charactersGrid.GetComponentInParent<UIPanel>().alpha = 0;
                yield return null;

                _characterMountpoint.GetComponent<UITweener>().PlayForward();
                _uniformsGrid.SetActive(true);
                _characterNameLabel.enabled = true;

                _panels[0].GetComponent<UIPanel>().alpha = 1;

                // The second frame gives the grid its layout before centering on a card.
                yield return null;
                if (_fromFb)
                {
                    _fromFb = false;
                    CenterOnCharacter(_fbUnlockChar.First, _fbUnlockChar.Second);
                }
                else
                {
                    CenterOnCharacter(_inventory.SelectedCharacter, _inventory.SelectedUniform);
                }

                UpdateCharactersButton();
                _isShowing = false;

                _charactersGrid.GetComponentInParent<UIPanel>().alpha = 1;
                _moneyPanel.HidePlus = false;
            }
            // Runs after the flag is disposed, so the cards and highlight are refreshed once the
            // opening is complete.
            UpdateCharactersCards();
        }

        /// <summary>
        /// Re-shows the model hidden by CancelCharacterSwitch and re-centers on it; the skip flag
        /// is set before the frame wait so the re-centering does not play the reverse tween.
        /// </summary>
        private IEnumerator LazyCharacterUpdate()
        {
            using (new ButtonsEnableBoolFlag(x => IsButtonsEnabled = x))
            {
                _skipNextInAnimation = true;
                yield return null;
                _charactersData[_displayedCharacter][_displayedUniform].SetActive(true);
                UpdateUniformsGrid(_displayedCharacter);
                UpdateCharactersButton();
                _characterNameLabel.enabled = true;
                CenterOnCharacter(_displayedCharacter, _displayedUniform);
                _moneyPanel.HidePlus = false;
            }
        }

        /// <summary>
        /// One frame after the team panel is activated, its counters are recomputed and its scroll
        /// reset.
        /// </summary>
        private IEnumerator LazyTeamUpdate()
        {
            using (new ButtonsEnableBoolFlag(x => IsButtonsEnabled = x))
            {
                yield return null;
                UpdateTeam();
                _teamTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
                _isShowing = false;
                _moneyPanel.HidePlus = false;
            }
        }

        private readonly List<ButtonsEnableBoolFlag> _animatingFlags = new List<ButtonsEnableBoolFlag>();

        /// <summary>
        /// Keeps buttons disabled and the money panel untouchable for 0.5 s after each grid
        /// centering starts; the flag is tracked in _animatingFlags so OnDisable can release it
        /// early.
        /// </summary>
        private IEnumerator DisableButtonsWhileAnimating()
        {
            var flag = new ButtonsEnableBoolFlag(x => IsButtonsEnabled = x);
            _animatingFlags.Add(flag);
            using (flag)
            {
                _moneyPanel.SetTouchable(false);
                yield return new WaitForSeconds(0.5f);
                _moneyPanel.SetTouchable(true);
            }
            _animatingFlags.Remove(flag);
        }

        /// <summary>
        /// Groups characters by their Category value in first-seen order. Only the first six
        /// categories get a header and grid; later ones are skipped. Each category's grid gets one
        /// team card per character and is padded to four slots with empty cards.
        /// </summary>
        private void FillTeam()
        {
            IEnumerable<Character> characters = _charactersInfo.Values;

            var categories = characters.Select(c => c.Category).Distinct().ToList();

            int i = 0;
            foreach (var category in categories)
            {
                // i counts filled header/grid pairs, so categories beyond index 5 get no cards and
                // no counter.
                if (i > 5)
                    continue;

                _teamCategoriesHeaders[i].SetActive(true);
                _teamCategoriesGrids[i].SetActive(true);
                var labels = _teamCategoriesHeaders[i].GetComponentsInChildren<UILabel>(true);
                var grid = _teamCategoriesGrids[i].GetComponent<UIGrid>();
                i++;
                // missingCount counts characters UpdateCharacterData reports as still locked; the
                // label shows unlocked/total, for example 3 characters with 1 locked gives "2/3".
                int missingCount = 0;
                int totalCount = 0;
                foreach (var character in characters)
                {
                    if (character.Category != category)
                        continue;
                    var cData = NGUITools.AddChild(grid.gameObject, _teamCharacterCardPrefab)
                                         .GetComponent<CharacterData>();
                    cData.Character = character;
                    cData.View = this;
                    cData.SetAvatar(character.Avatar);
                    _teamCharactersData.Add(cData);
                    if (UpdateCharacterData(cData))
                        missingCount++;
                    totalCount++;
                }

                labels[0].SetText(Localization.Get(category));
                labels[1].SetText(string.Format("{0}/{1}", totalCount - missingCount, totalCount));
                _categoriesCounters.Add(category, labels[1]);
                // Pads to four cards: 3 characters add one empty card, while 4 or more add none.
                for (int j = 4 - totalCount; j > 0; j--)
                    NGUITools.AddChild(grid.gameObject, _emptyCardPrefab);

                grid.Reposition();
            }

            _teamTable.Reposition();
        }

        /// <summary>
        /// Sets a card's state from the inventory and returns true when the character is still
        /// locked. The equipped character is marked selected, an unlocked one available; otherwise
        /// the unlock rule of the character's first uniform decides the badge.
        /// </summary>
        private bool UpdateCharacterData(CharacterData characterData)
        {
            bool missing = false;
            if (_inventory.SelectedCharacter == characterData.Character.Name)
                characterData.Selected = true;
            else if (_inventory.IsCharacterUnlocked(characterData.Character.Name))
                characterData.SetAvailable();
            else
            {
                missing = true;
                var uniform = _uniformInfo.Find(u => u.Id == characterData.Character.Uniforms.First());
                switch (uniform.UnlockCondition)
                {
                    case UnlockCondition.Coins:
                    case UnlockCondition.Whistles:
                        // A coin or whistle price of zero or less counts as free, so the card
                        // shows as available and is not counted as missing.
                        if (uniform.UnlockCount > 0)
                        {
                            characterData.SetLockedCoins(uniform.UnlockCount);
                        }
                        else
                        {
                            missing = false;
                            characterData.SetAvailable();
                        }
                        break;
                    // A finished collection unlocks the character; otherwise the card shows
                    // progress of the collection's first item, for example 2 of 5 collected.
                    case UnlockCondition.Collection:
                        if (_collections.Collected(uniform.UnlockName))
                        {
                            missing = false;
                            characterData.SetAvailable();
                        }
                        else
                        {
                            var col = _collections.GetCollection(uniform.UnlockName);
                            var colInfo = col.GetItemsInfo().FirstOrDefault();
                            var curCount = _inventory.GetCollectionItemsCount(colInfo.Id);
                            var total = colInfo.NeededCount;
                            characterData.SetLockedCollection(curCount, total);
                        }
                        break;
                    // Facebook-locked characters stay counted as missing.
                    case UnlockCondition.Facebook:
                        characterData.SetFacebookUnlock();
                        break;
                }
            }
            return missing;
        }

        /// <summary>
        /// Three cases: if the same pair is already visible only the forward tween replays; for the
        /// same character the old uniform's model is swapped out at once; for a different character
        /// the swap waits for the reverse tween to finish, unless _skipNextInAnimation asks for it
        /// immediately.
        /// </summary>
        private void SetDisplayedCharacter(string сharacterToDisplay, string uniformToDisplay)
        {
            if (_charactersData[сharacterToDisplay][uniformToDisplay].activeSelf
                && сharacterToDisplay == _displayedCharacter
                && uniformToDisplay == _displayedUniform)
            {
                _characterMountpoint.GetComponent<UITweener>().PlayForward();
                return;
            }

            if (сharacterToDisplay == _displayedCharacter)
            {
                _charactersData[_displayedCharacter][_displayedUniform].SetActive(false);
                FinishSetDisplayedCharacter(сharacterToDisplay, uniformToDisplay);
                return;
            }

            // Arms CharacterSwitchTween so the queued callback performs one switch.
            _characterSwitchTweenDirection = true;

            var uiTween = _characterMountpoint.GetComponent<UITweener>();
            if (_skipNextInAnimation)
            {
                _skipNextInAnimation = false;
                uiTween.ResetToBeginning();
                CharacterSwitchTween(сharacterToDisplay, uniformToDisplay);

            }
            else
            {
                // The callback captures this request's pair, so the model shown is the one
                // requested when the reverse tween started.
                uiTween.SetOnFinished(() => CharacterSwitchTween(сharacterToDisplay, uniformToDisplay));
                uiTween.PlayReverse();
            }
        }

        /// <summary>
        /// Recomputes every team card and rebuilds each category's "unlocked/total" counter. Tuple
        /// First counts cards not reported missing and Second counts all cards in the category; for
        /// example 4 cards with one locked give "3/4".
        /// </summary>
        private void UpdateTeam()
        {
            var sourceCount = new Dictionary<string, Tuple<int, int>>();
            foreach (var cData in _teamCharactersData)
            {
                bool notFull = !UpdateCharacterData(cData);
                if (sourceCount.ContainsKey(cData.Character.Category))
                {
                    var teamCount = sourceCount[cData.Character.Category].First;
                    int sourceCnt = sourceCount[cData.Character.Category].Second + 1;
                    if (notFull) teamCount++;
                    sourceCount[cData.Character.Category] = new Tuple<int, int>(teamCount, sourceCnt);
                }
                else
                {
                    int addTeam = 0;
                    if (notFull) addTeam++;
                    sourceCount.Add(cData.Character.Category, new Tuple<int, int>(addTeam, 1));
                }
            }

            // The contest multiplier label is updated only while a contest is enabled.
            if (_contestEnabled)
            {
                _contestTeamMultiplierCount.SetText(_contestMultiplier);
            }

            foreach (var category in sourceCount)
                _categoriesCounters[category.Key].SetText(string.Format("{0}/{1}", category.Value.First, category.Value.Second));
        }

        /// <summary>
        /// Runs when grid centering finishes. It reacts only to centering after a user drag and
        /// outside opening or closing, then shows the newly centered character in its equipped
        /// uniform if it is the selected one, else in its first uniform.
        /// </summary>
        private void OnShopGridCentered()
        {
            if (_gridCentered || _isShowing || _isHiding)
                return;
            _gridCentered = true;

            var centered = _charactersGrid.GetComponent<UICenterOnChild>()
                                                    .centeredObject.GetComponent<CharacterData>();
            // Re-centering on the already displayed character leaves the model as is.
            if (centered.Character.Name == _displayedCharacter)
                return;

            SetDisplayedCharacter(centered.Character.Name, GetCharactersDefaultUniform(centered.Character.Name));
            HighlightCenteredCard(centered.transform);
        }

        /// <summary>
        /// Every centering start locks buttons for the half-second DisableButtonsWhileAnimating
        /// window.
        /// </summary>
        private void OnShopGridCenter(GameObject dummy)
        {
            StartCoroutine(DisableButtonsWhileAnimating());
        }

        /// <summary>
        /// Finishes a character switch queued by SetDisplayedCharacter: plays the model tween
        /// forward, hides the old model and shows the new one.
        /// </summary>
        public void CharacterSwitchTween(string сharacterToDisplay, string uniformToDisplay)
        {
            if (!_characterSwitchTweenDirection)
                return;
            _characterSwitchTweenDirection = false;
            _characterMountpoint.GetComponent<UITweener>().PlayForward();
            if (!string.IsNullOrEmpty(_displayedCharacter)
                || !string.IsNullOrEmpty(_displayedUniform))
            {
                _charactersData[_displayedCharacter][_displayedUniform].SetActive(false);
            }

            FinishSetDisplayedCharacter(сharacterToDisplay, uniformToDisplay);
        }

        /// <summary>
        /// Commits the displayed pair and rebuilds everything tied to it: name label, contest
        /// labels, model placement and activation, pose animation, shadow, uniform strip and select
        /// button.
        /// </summary>
        private void FinishSetDisplayedCharacter(string сharacterToDisplay, string uniformToDisplay)
        {
            _displayedCharacter = сharacterToDisplay;
            _displayedUniform = uniformToDisplay;

            _characterNameLabel.enabled = true;
            _characterNameLabel.SetText(Localization.Get(_displayedCharacter));

            var character = _charactersData[_displayedCharacter][_displayedUniform];
            var characterInfo = _charactersInfo[_displayedCharacter];
            // With a contest enabled and the character in the "CATEGORY_ELLETRA" category, one of
            // the two multiplier labels is shown depending on whether the character is unlocked;
            // otherwise both are hidden.
            if (_contestEnabled && characterInfo.Category == "CATEGORY_ELLETRA")
            {
                bool categoryUnlocked = _inventory.IsCharacterUnlocked(_displayedCharacter);
                _contestMultiplierUnlockedLabel.SetActive(categoryUnlocked);
                _contestMultiplierLockedLabel.SetActive(!categoryUnlocked);
            }
            else
            {
                _contestMultiplierUnlockedLabel.SetActive(false);
                _contestMultiplierLockedLabel.SetActive(false);
            }


            // Re-attaching resets the model's scale and position on the mountpoint before it is
            // shown.
            AttachCharacterToMountpoint(character, _characterMountpoint);
            var optObjects = character.GetComponent<CharacterOptionalObjects>();
            if (optObjects)
                optObjects.OptionalObjectsEnabled = true;
            character.SetActive(true);

            // Arguments are read left to right, so the pose moves from the current number to the
            // next; see AnimationNum for the wrap from 4 to 1.
            var animationName = string.Format(AnimationNameTemplate, AnimationNum++, AnimationNum);
            character.GetComponent<Animator>().Play(animationName);

            // The model needs a CharacterGeometryHelper and a RenderedShadowRef child; the shadow
            // is rebuilt from the helper's geometry on each display and put on the "Shop" layer.
            var geometryHelper = character.GetComponent<CharacterGeometryHelper>();
            List<GameObject> shadowTransforms = geometryHelper.GetCharacterGeometry();

            var shadowRef = character.GetComponentsInChildren<RenderedShadowRef>(true).First();
            shadowRef.CreateRenderShadow(shadowTransforms.ToArray());
            shadowRef.SetShadowLayer(LayerMask.NameToLayer("Shop"));

            UpdateUniformsGrid(сharacterToDisplay);
            UpdateCharactersButton();
        }

        /// <summary>
        /// Parents the model to the mountpoint at its local origin with unit scale, taking its
        /// world rotation from the mountpoint's local rotation.
        /// </summary>
        private void AttachCharacterToMountpoint(GameObject character, Transform mountopoint)
        {
            character.transform.parent = mountopoint.transform;
            character.transform.rotation = mountopoint.transform.localRotation;
            character.transform.localScale = Vector3.one;
            character.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Picks the select button state for the displayed pair: selected if equipped; for the
        /// default uniform or an unlocked character, available or a price; for a locked character
        /// with another uniform, a whistle lock with the uniform's count, or 0 when the uniform
        /// itself is already unlocked.
        /// </summary>
        private void UpdateCharactersButton()
        {
            bool selected = _displayedUniform == _inventory.SelectedUniform
                && _displayedCharacter == _inventory.SelectedCharacter;

            var characterInfo = _charactersInfo[_displayedCharacter];
            var uniformInfo = _uniformInfo.Find(u => u.Id == _displayedUniform);
            // Same default-uniform rule as CharacterCardClick: the first entry of the character's
            // Uniforms.
            bool isDefaultUniform = characterInfo.Uniforms.ToList().IndexOf(_displayedUniform) == 0;
            if (selected)
            {
                _characterSelectButton.SetSelected();
            }
            else if (isDefaultUniform ||
                     _inventory.IsCharacterUnlocked(_displayedCharacter))
            {
                if (_inventory.IsUniformUnlocked(_displayedUniform))
                {
                    _characterSelectButton.SetAvailable();
                }
                else
                {
                    ShowUniformPrice(uniformInfo);
                }
            }
            else
            {
                int characterCount = _inventory.IsUniformUnlocked(uniformInfo.Id) ? 0 : uniformInfo.UnlockCount;
                _characterSelectButton.SetWhistleLocked(Localization.Get(_displayedCharacter), characterCount);
            }
        }

        /// <summary>
        /// An already unlocked uniform shows as available; otherwise the uniform's unlock rule
        /// picks Facebook, coin or whistle price, or collection progress.
        /// </summary>
        private void ShowUniformPrice(Uniform uniform)
        {
            if (_inventory.IsUniformUnlocked(uniform.Id))
            {
                _characterSelectButton.SetAvailable();
                return;
            }

            switch (uniform.UnlockCondition)
            {
                case UnlockCondition.Facebook:
                    _characterSelectButton.SetFbUnlock();
                    break;
                case UnlockCondition.Coins:
                case UnlockCondition.Whistles:
                    // The first argument is true for coins and false for whistles.
                    _characterSelectButton.SetBuy(uniform.UnlockCondition == UnlockCondition.Coins,
                        uniform.UnlockCount);
                    break;
                case UnlockCondition.Collection:
                    // Progress is shown for the collection's first item only, against that item's
                    // NeededCount.
                    var col = _collections.GetCollection(uniform.UnlockName);
                    var colInfo = col.GetItemsInfo().FirstOrDefault();
                    var colItem = _collections.GetItem(colInfo.Id);
                    var curCount = _inventory.GetCollectionItemsCount(colItem.Id);
                    _characterSelectButton.SetCollectLocked(colItem, curCount, colInfo.NeededCount);
                    break;
            }
        }

        /// <summary>
        /// Shows only the uniform buttons of the given character and marks the displayed uniform;
        /// does nothing for an empty name, such as before any character is displayed.
        /// </summary>
        private void UpdateUniformsGrid(string сharacterToDisplay)
        {
            if (string.IsNullOrEmpty(сharacterToDisplay))
                return;

            _uniformsGrid.SetActive(true);
            var grid = _uniformsGrid.GetComponent<UIGrid>();
            // hideInactive is turned off while listing so buttons hidden for the previous
            // character are included, then turned back on so Reposition lays out only the active
            // ones.
            grid.hideInactive = false;
            var uniforms = grid.GetChildList();
            foreach (var uniformTrans in uniforms)
            {
                var uniform = uniformTrans.GetComponent<UniformData>();
                uniformTrans.gameObject.SetActive(uniform.Character == сharacterToDisplay);
                uniform.Selected = uniform.Name == _displayedUniform;
            }
            grid.hideInactive = true;
            grid.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// The equipped character opens in its equipped uniform; any other opens in the first key
        /// of its model dictionary.
        /// </summary>
        private string GetCharactersDefaultUniform(string centeredCharacter)
        {
            return (centeredCharacter == _inventory.SelectedCharacter)
                ? _inventory.SelectedUniform
                : _charactersData[centeredCharacter].Keys.First();
        }

        /// <summary>
        /// Stored only; the label is refreshed on the next UpdateTeam.
        /// </summary>
        public void SetContestMultiplier(uint contestMultiplier)
        {
            _contestMultiplier = contestMultiplier;
        }

        /// <summary>
        /// Disabling a contest hides the multiplier panel and sets the team panel's top anchor to
        /// an absolute offset of -20; enabling again does not restore either.
        /// </summary>
        public void SetContestEnabled(bool enabled)
        {
            _contestEnabled = enabled;
            if (!enabled)
            {
                _contestMultiplierPanel.SetActive(false);
                var trans = _teamTable.transform.parent.GetComponent<UIPanel>();
                trans.topAnchor.absolute = -20;
            }
        }

        /// <summary>
        /// Button gate in which every live instance votes. Each change and each Dispose passes the
        /// AND of all live flags' values to the enable action, so one false flag keeps buttons
        /// disabled; for example, with the long-lived true flag and a false coroutine flag live,
        /// buttons stay off until the coroutine flag is disposed.
        /// </summary>
        private class ButtonsEnableBoolFlag : IDisposable
        {
            /// <summary>
            /// Static, so flags from every view instance vote together.
            /// </summary>
            private static readonly List<ButtonsEnableBoolFlag> _list = new List<ButtonsEnableBoolFlag>();
            private Action<bool> _enableAction;
            private bool _val;

            /// <summary>
            /// A new flag defaults to false, so creating one at the start of a using block disables
            /// buttons at once.
            /// </summary>
            public ButtonsEnableBoolFlag(Action<bool> enableAction, bool value = false)
            {
                _enableAction = enableAction;
                _list.Add(this);
                Value = value;
            }

            public bool Value
            {
                get { return _val; }
                set
                {
                    _val = value;
                    UpdateValue();
                }
            }

            private void UpdateValue()
            {
                // All over an empty list is true, so buttons are enabled when no flags remain.
                _enableAction.Dispatch(_list.All(v => v._val));
            }

            /// <summary>
            /// Removes this flag's vote and re-evaluates the remaining flags; a flag must not be
            /// set after disposal because its action is cleared.
            /// </summary>
            public void Dispose()
            {
                _list.Remove(this);
                _enableAction.Dispatch(_list.All(v => v._val));
                _enableAction = null;
            }
        }
    }
}
