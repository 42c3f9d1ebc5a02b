/*
 * Tracks which of three toggles is the current shop tab and reports it through two callbacks. A
 * tab tap goes through TryToggleTab, which records the tab, locks all tab colliders and raises
 * TabChanged, but only when the tabs are touchable, the object is active and the toggle turned on.
 * The tabs stay locked until OnToggleComplete syncs every toggle to CurrentTab and unlocks them.
 * The earn-coins tab at index 1 can be greyed out and disabled, and later restored.
 */
namespace WELDAZO.Runner.Views
{
    using System.Collections;
    using System.Linq;
    using Generic.Extensions;
    using Generic.Monads;
    using UnityEngine;

    /// <summary>
    /// Класс, который управляет вкладками в магазине.
    /// <remarks>
    /// Вкладки:
    /// - Добываем монеты.
    /// - Зарабатываем монеты.
    /// - Покупаем монеты / специальные предметы.
    /// </remarks>
    /// </summary>
    public class ShopTabs : MonoBehaviour
    {
        /// <summary>
        /// Indices are fixed by the methods below: 0 is get items, 1 is earn coins and 2 is store.
        /// </summary>
        [SerializeField]
        //      Список вкладок для этого класса
        //      getitems_longbutton, earnables_longbutton, store_longbutton
        private UIToggle[] _toggles;

        /// <summary>
        /// Raised with the new tab index only after TryToggleTab's checks pass, or by
        /// DisableEarnCoinsButton.
        /// </summary>
        public System.Action<int> TabChanged;

        /// <summary>
        /// Raised whenever the tapped tab's toggle is on, even when TryToggleTab ignored the tap.
        /// </summary>
        public System.Action<int> TabButtonClicked;

        private bool _isTouchable = true;

        /// <summary>
        /// True while toggle 1's component is enabled, which DisableEarnCoinsButton and
        /// EnableEarnCoinsButton switch.
        /// </summary>
        public bool EarnCoinsEnabled
        {
            get
            {
                return _toggles[1].enabled;
            }
        }

        //          получение номера текцщей вкладки
        public int CurrentTab { get; private set; }

        public void Awake()
        {
            // -1 means no tab has been chosen yet.
            CurrentTab = -1;
        }


        public void NavigateTo(int tabNumber)
        {
//          Устанавлим номер текущей вкладки
            CurrentTab = tabNumber;
//          Устанавливаем включенной ту вкладку, номер которой пришел. Остальные отключаем   
            int i = 0;           
            // The captured counter advances once per toggle, so toggle k starts active only when k
            // equals tabNumber. Only the starting state is set, and no event is raised.
            _toggles.ForEach(t => t.startsActive = tabNumber == i++);
        }

        public void ChangeTo(int tabNum)
        {          
            // Unlike NavigateTo, this changes the live toggle value instead of the starting state.
            _toggles[tabNum].value = true;
        }

//      перелючение на получить предметы, вызывается в Editor в prefabs/Shoppable/Tabs
        public void ToggleGetItems()
        {
            TryToggleTab(0);
            if (_toggles[0].value)
            {
                TabButtonClicked.Dispatch(0);
            }
        }

//      переключаем таб, вызывается в editor'e он в prefabs/Shoppable/Tabs        
        public void ToggleEarnItems()
        {
            TryToggleTab(1);
            if(_toggles[1].value)
            {
                TabButtonClicked.Dispatch(1);
            }
        }

//        переключаем таб, вызывается в editor'e он в prefabs/Shoppable/Tabs
        public void ToggleStore()
        {
            TryToggleTab(2);
            if (_toggles[2].value)
            {
                TabButtonClicked.Dispatch(2);
            }
        }

        private void TryToggleTab(int tabNumber)
        {
            // UIToggle.current is the toggle whose event is being handled. A toggle turning off is
            // ignored, so a switch raises TabChanged once, for the new tab.
            if (!_isTouchable || !UIToggle.current.value || !gameObject.activeInHierarchy)
            {
                return;
            }

            ToggleTab(tabNumber);
        }

        private void ToggleTab(int tabNumber)
        {
//          Устанавливем номер текущей вкладки                       
            CurrentTab = tabNumber;
//          делаем неактивным вкладки
            SetTouchable(false);
            // Colliders stay disabled until OnToggleComplete.
            if (TabChanged != null) TabChanged.Dispatch(tabNumber);
        }

        public void OnToggleComplete()
        {
            if (gameObject.activeInHierarchy)
            {
                // Stops any earlier refresh before starting a new one. An inactive object is not
                // synced here but is still unlocked.
                StopAllCoroutines();
                StartCoroutine(RefreshToggles());
            }

            SetTouchable(true);
        }

//        Делаем переключаемыми вкладки и отключаем или включаем коллайдеры, определяющие их активные области
        public void SetTouchable(bool value)
        {
            _isTouchable = value;
            var colliders = _toggles.Select(t => t.GetComponent<Collider2D>()).Where(c => c);
            foreach (var c in colliders)
            {
                c.enabled = value;
            }
        }

        private IEnumerator RefreshToggles()
        {
            for (var i = 0; i < _toggles.Length; i++)
            {
                // Toggle values are forced to match CurrentTab, so a tap that was ignored falls
                // back to the recorded tab.
                _toggles[i].value = CurrentTab == i;
            }
            yield break;
        }

        public void DisableEarnCoinsButton()
        {
            // If the earn tab is open, the view first switches to tab 0, which locks the tabs and
            // raises TabChanged.
            if (CurrentTab == 1)
            {
                ToggleTab(0);
            }
            var inactiveColor = new Color(0.75f, 0.75f, 0.75f);
            // Requires UIToggledObjects with at least two deactivate entries. The first is greyed
            // and the second is hidden.
            var tog = _toggles[1].GetComponent<UIToggledObjects>();
            for (var i = 0; i < _toggles[1].transform.childCount; i++)
            {
                var label = _toggles[1].transform.GetChild(i).GetComponent<UILabel>();
                if (label != null)
                {
                    label.color = inactiveColor;
                }
            }
            _toggles[1].enabled = false;
            var deactivateSprite = tog.deactivate[0].GetComponent<UISprite>();
            deactivateSprite.color = inactiveColor;
            tog.deactivate[1].SetActive(false);
        }

        public void EnableEarnCoinsButton() {
            // Restores the label and sprite colour and shows the second deactivate object again.
            var filledColor = new Color(0.2860f, 0.2860f, 0.2860f, 1.0000f);
            _toggles[1].enabled = true;
            var tog = _toggles[1].GetComponent<UIToggledObjects>();
            for (var i = 0; i < _toggles[1].transform.childCount; i++)
            {
                var label = _toggles[1].transform.GetChild(i).GetComponent<UILabel>();
                if (label != null)
                {
                    label.color = filledColor;
                }
            }
            var deactivateSprite = tog.deactivate[0].GetComponent<UISprite>();
            deactivateSprite.color = filledColor;
            tog.deactivate[1].SetActive(true);
        }
    }
}
