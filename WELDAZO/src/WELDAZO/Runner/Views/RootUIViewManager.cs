using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Менеджер отображения вьюх (экранов игры).
    /// </summary>
    public class RootUIViewManager : MonoBehaviour, IRootUIViewManager
    {
        /// <summary>
        /// Дефолтное смещение по Z для попапов - это нужно чтобы они успели перерисоватса в кадре.
        /// </summary>
        private const float DefaultPopupZDisplacement = -50f;

        [SerializeField]
        private Transform _mountPoint;

        /// <summary>
        /// Prefabs are looked up by type, and for each type only the first matching entry in this
        /// list is ever used.
        /// </summary>
        [SerializeField]
        private List<BaseUIView> _viewList;

        /// <summary>
        /// Список созданных экранов игры.
        /// </summary>
        private readonly List<BaseUIView> _instantiatedViews = new List<BaseUIView>();

        /// <summary>
        /// Стек использованных экранов, для возможности возврата.
        /// </summary>
        private readonly Stack<BaseUIView> _linkStack = new Stack<BaseUIView>();

        /// <summary>
        /// Список открытых модалок (ограничение доступа одновременно только к двум экранам, самой модалке и экрану фона).
        /// </summary>
        private readonly List<Tuple<BaseUIView, Coroutine>> _activeModals =
            new List<Tuple<BaseUIView, Coroutine>>();

        /// <summary>
        /// Pending switches run one at a time in FIFO order. The head stays queued until it
        /// finishes, which is how SwitchTo tells that a runner is already busy.
        /// </summary>
        private readonly Queue<IEnumerator> _switchViewCoroutineList = new Queue<IEnumerator>();

        /// <summary>
        /// Static, so every manager instance shares this from/to pair. Key is the view being left
        /// and Value is the target.
        /// </summary>
        private static KeyValuePair<BaseUIView, BaseUIView> _currSwitchViewProcess;

        public static event Action<KeyValuePair<BaseUIView, BaseUIView>,
            KeyValuePair<BaseUIView, BaseUIView>> SwitchViewProcessChanged;

        public event Action<IRootUIViewManager, BaseUIView> CurViewChanged;

        public event Action<IRootUIViewManager, BaseUIView> ModalShowed;

        public event Action<IRootUIViewManager, BaseUIView> ModalHidden;

        private BaseUIView _currView;

        private BaseUIView _nextView;

        public static KeyValuePair<BaseUIView, BaseUIView> CurrSwitchViewProcess
        {
            get
            {
                return _currSwitchViewProcess;
            }
            private set
            {
                // Both views are compared by reference, so assigning an equal pair raises no
                // event. Listeners get the old pair first, then the new one.
                if (_currSwitchViewProcess.Key != value.Key || _currSwitchViewProcess.Value != value.Value)
                {
                    var previous = _currSwitchViewProcess;
                    _currSwitchViewProcess = value;
                    SwitchViewProcessChanged.Dispatch(previous, value);
                }
            }
        }

        /// <summary>
        /// Текущий экран.
        /// </summary>
        public BaseUIView CurrentView
        {
            get
            {
                return _currView;
            }
            private set {
                if (_currView == value) {
                    return;
                }

                var prev = _currView;
                _currView = value;
                // The event carries the view that was current before, not the new one. Read
                // CurrentView to get the new one.
                CurViewChanged.Dispatch(this, prev);
            }
        }

        /// <summary>
        /// Предыдущий экран.
        /// </summary>
        public BaseUIView PrevView
        {
            // Peeks without popping, so reading it never changes the history.
            get { return _linkStack.Count > 0 ? _linkStack.Peek() : null; }
        }

        /// <summary>
        /// Список открытых модалок (ограничение доступа одновременно только к двум экранам, самой модалке и экрану фона).
        /// </summary>
        public List<BaseUIView> ActiveModals {
            get {
                // Builds a new list on every read. Changing that list does not touch the
                // registered modals.
                return _activeModals.Select(x => x.First).ToList();
            }
        }

        private void OnEnable()
        {
            // Coroutines stop when the object is disabled, so the runner is restarted here to
            // drain switches queued in the meantime. With an empty queue it only resets the switch
            // pair.
            StartCoroutine(SwitchViewExecuteCoroutine());
        }

        public void Start()
        {
            MessageQueueView messageQueue = CreatePopup<MessageQueueView>();
            messageQueue.Show();

            LeaguesChangeView b = CreatePopup<LeaguesChangeView>();
            b.Show();

        }

        /// <summary>
        /// Получить экран.
        /// Если экран уже создан - отдаем его, если нет - создаем и отдаем.
        /// </summary>
        /// <param name="prefab">Префаб экрана.</param>
        /// <returns>Созданный экран.</returns>
        private BaseUIView GetView(BaseUIView prefab)
        {
            if (prefab == null)
            {
                return null;
            }

            // Reuse is decided by name and type: an instance of the prefab's type whose name
            // contains the prefab name counts as that prefab, so each prefab gets at most one live instance.
            var view = _instantiatedViews.FirstOrDefault(i => i.GetType() == prefab.GetType() && i.name.Contains(prefab.name));

            if (view != null)
            {
                return view;
            }

            view = InstantiateView(prefab);

            if (view != null)
            {
                return view;
            }

            return null;
        }

        private BaseUIView InstantiateView(BaseUIView prefab)
        {
            if (prefab == null)
            {
                return null;
            }

            var newView =
                GameObjectUtils.InstantiatePrefab(prefab.gameObject,
                    _mountPoint);

            // Scale is forced to one after parenting, whatever the prefab or the instantiation
            // left.
            newView.transform.localScale = Vector3.one;
            
            NGUI.Multiresolution.MultiresolutionManagerSingleton.Instance.UpdateObject (newView);
            var created = newView.GetComponent<BaseUIView>();
            _instantiatedViews.Add(created);
            return created;
        }

        /// <summary>
        /// Получить экран.
        /// Если экран уже создан - отдаем его, если нет - создаем и отдаем.
        /// </summary>
        /// <typeparam name="T">Тип экрана.</typeparam>
        /// <returns>Созданный экран.</returns>
        public T GetView<T>() where T : BaseUIView
        {
            // Null when no prefab of type T is listed, and the cast then yields null too.
            var viewPrefab = _viewList.OfType<T>().FirstOrDefault();
            return GetView(viewPrefab) as T;
        }

        /// <summary>
        /// Уничтожить экран.
        /// </summary>
        /// <typeparam name="T">Тип экрана.</typeparam>
        public void DestroyView<T>() where T : BaseUIView
        {
            var view = _instantiatedViews.OfType<T>().FirstOrDefault();

            if (view == null)
            {
                return;
            }

            // The current view is cleared before destruction, so CurViewChanged listeners still
            // get a live object as the previous view.
            if (view == CurrentView)
            {
                CurrentView = null;
            }

            view.Destroy();
            _instantiatedViews.Remove(view);
        }

        /// <summary>
        /// Переключить на требуемый экран (заполнить им экран игры).
        /// </summary>
        /// <typeparam name="T">Тип экрана.</typeparam>
        /// <param name="overDraw">
        /// Параметр отвечает на вопрос: следует ли скрывать текущий экран перед открытием целевого? 
        /// true: не прячем
        /// false: прячем.</param>
        /// <returns>Созданный экран.</returns>
        public T SwitchTo<T>(bool overDraw = false) where T : BaseUIView
        {
            var viewPrefab = GetView<T>();

            return SwitchTo(viewPrefab, overDraw) as T;
        }

        private BaseUIView SwitchTo (BaseUIView view, bool overDraw)
        {
            // Sampled before enqueueing. A non-empty queue means a runner is already executing and
            // will pick the new item up.
            var needToStartCoroutine = _switchViewCoroutineList.Count == 0;

            _switchViewCoroutineList.Enqueue(SwitchViewCoroutine(view, overDraw));
            
            if (needToStartCoroutine) {

                StartCoroutine (SwitchViewExecuteCoroutine());
            }

            // Returned at once. The switch itself happens later, after earlier queued switches
            // have finished.
            return view;
        }

        private IEnumerator LazyToggle(BaseUIView view, bool enable)
        {
            if (view == null)
            {
                yield break;
            }

            if (enable)
            {
                // Anchors are refreshed and one frame is awaited before Show. The view may be
                // destroyed during that frame, hence the check below.
                UpdateViewAnchors(view);
                yield return null;

                if (view)
                {
                    view.Show();
                }
            }
            else
            {
                // The handler unsubscribes itself and deactivates the GameObject once the hide
                // reports completion.
                view.UIHidden += OnSomeHideFinished;
                view.Hide();
            }
        }
        
        private IEnumerator SwitchViewExecuteCoroutine()
        {
            while (_switchViewCoroutineList.Any())
            {
                // Peek rather than Dequeue keeps the running item counted, so SwitchTo does not
                // start a second runner.
                var currentCoroutine = _switchViewCoroutineList.Peek();
                // Nested enumerators are stepped by hand so their yields reach Unity as this
                // coroutine's own.
                while (currentCoroutine.MoveNext())
                {
                    yield return currentCoroutine.Current;
                }
                _switchViewCoroutineList.Dequeue();
            }

            // Once the queue is empty the pair goes back to (null, null), which raises
            // SwitchViewProcessChanged if a switch was in progress.
            CurrSwitchViewProcess = new KeyValuePair<BaseUIView, BaseUIView>();
        }

        private IEnumerator SwitchViewCoroutine(BaseUIView to, bool overdraw)
        {
            // Player previously have access to views
            var from = CurrentView;

            // If from and to are the same, don't allow to switch a view for itself.
            if (from == to)
            {
                yield break;
            }
            
            // From is read when this item starts running, not when it was queued, so it reflects
            // earlier switches in the queue. A same-view request exits before this line and leaves
            // the pair untouched.
            CurrSwitchViewProcess = new KeyValuePair<BaseUIView, BaseUIView>(from, to);

            // Case 1: switch from view to null
            if (from != null && to == null)
            {
                if (from.IsShowing)
                {
                    var coroutine = ToggleViewCoroutine(from);
                    while (coroutine.MoveNext())
                    {
                        yield return coroutine.Current;
                    }
                }

                CurrentView = null;
            }

            // Case 2: switch from null to view
            else if (from == null && to != null)
            {
                if (!to.IsShowing)
                {
                    var coroutine = ToggleViewCoroutine(to);
                    while (coroutine.MoveNext())
                    {
                        yield return coroutine.Current;
                    }
                }

                CurrentView = to;
            }

            // Case 3: switch from view to view
            else if (from != to)
            {
                // With overdraw the target is shown first and the old view hidden afterwards, so
                // both are briefly visible. CurrentView changes between the two steps.
                if (overdraw)
                {
                    if (!to.IsShowing)
                    {
                        var coroutine = ToggleViewCoroutine(to);
                        while (coroutine.MoveNext())
                        {
                            yield return coroutine.Current;
                        }
                    }

                    CurrentView = to;

                    if (from.IsShowing)
                    {
                        var coroutine = ToggleViewCoroutine(from);
                        while (coroutine.MoveNext())
                        {
                            yield return coroutine.Current;
                        }
                    }
                }

                else
                {
                    // Without overdraw the old view fully hides before the target starts opening,
                    // and CurrentView already points at the target while it opens.
                    if (from.IsShowing)
                    {
                        var coroutine = ToggleViewCoroutine(from);
                        while (coroutine.MoveNext())
                        {
                            yield return coroutine.Current;
                        }
                    }

                    CurrentView = to;

                    if (!to.IsShowing)
                    {
                        var coroutine = ToggleViewCoroutine(to);
                        while (coroutine.MoveNext())
                        {
                            yield return coroutine.Current;
                        }
                    }
                }
            }
        }

        private IEnumerator ToggleViewCoroutine(BaseUIView view)
        {
            if (!view)
            {
                yield break;
            }

            // Toggles against the view's state at this moment. Callers check IsShowing first so
            // the view flips the intended way.
            if (view.IsShowing)
            {
                view.Hide();
                // Waits until the Hiding state ends or the view is destroyed, so the next step
                // starts after the animation.
                while (view && view.CurrState == BaseUIView.State.Hiding)
                {
                    yield return null;
                }
            }
            else
            {
                UpdateViewAnchors(view);
                yield return null;

                if (!view)
                {
                    yield break;
                }

                view.Show();
                while (view && view.CurrState == BaseUIView.State.Opening)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Скрыть все вьюхи.
        /// </summary>
        public void HideAll()
        {
            // Queued like any other switch. If no EmptyView prefab is listed, the target is null
            // and the current view is simply hidden.
            SwitchTo<EmptyView>();
        }

        private void UpdateViewAnchors(BaseUIView view)
        {
            if (!view)
            {
                return;
            }

            var widgets = view.GetComponentsInChildren<UIWidget>();

            foreach (var widget in widgets)
            {
                widget.UpdateAnchors();
            }
        }

        private T CreatePopup<T>() where T : BaseUIView
        {
            var viewPrefab = _viewList.OfType<T>().FirstOrDefault();
            if (viewPrefab == null)
            {
                return null;
            }

            // Popups share the instance cache with screens, so requesting the same popup type
            // twice returns one instance.
            var view = GetView<T>();

            view.transform.SetLocalZ(DefaultPopupZDisplacement);
            return view;
        }

        /// <summary>
        /// Показать попап.
        /// </summary>
        /// <typeparam name="T">Тип попапа.</typeparam>
        /// <returns>Созданный попап.</returns>
        public T ShowPopup<T>() where T : BaseUIView
        {
            var view = CreatePopup<T>();
            view.Show();
            return view;
        }

        /// <summary>
        /// Уничтожить попапы указанного типа.
        /// </summary>
        /// <typeparam name="T">Тип попапа.</typeparam>
        public void KillPopupsOf<T>() where T : BaseUIView
        {
            // The snapshot is taken first because HidePopup removes each entry from the list being
            // searched.
            var typedPopups = _instantiatedViews.Where(v => v is T).ToList();
                
            while (typedPopups.Count > 0)
            {
                HidePopup(typedPopups[0]);
                typedPopups.RemoveAt(0);
            }
        }

        /// <summary>
        /// Скрыть требуемый попап.
        /// </summary>
        /// <param name="popup">Попап.</param>
        public void HidePopup(BaseUIView popup)
        {
            // Removed from the cache before closing, so a later request for this type builds a
            // fresh instance.
            _instantiatedViews.Remove(popup);
            popup.Close();
        }

        /// <summary>
        /// Показать требуемую модалку.
        /// </summary>
        /// <typeparam name="T">Тип модального окна.</typeparam>
        /// <returns>Созданное модальное окно.</returns>
        public T ShowModal<T>() where T : BaseUIView
        {
            var modal = GetView<T>();
            // The coroutine handle is kept so HideModal can stop a show still waiting for its
            // frame.
            var coroutine = StartCoroutine(LazyToggle(modal, true));

            if (modal != null) {
                // Registered and announced at once, before the modal is visible. A null modal is
                // neither registered nor announced.
                _activeModals.Add(new Tuple<BaseUIView, Coroutine>(modal, coroutine));
                ModalShowed.Dispatch(this, modal);
            }

            return modal;
        }

        /// <summary>
        /// Скрыть требуемую модалку.
        /// </summary>
        /// <typeparam name="T">Тип модального окна.</typeparam>
        public void HideModal<T>() where T : BaseUIView
        {
            var view = _instantiatedViews.OfType<T>().FirstOrDefault();
            StartCoroutine(LazyToggle(view, false));

            var modal = GetView<T>();

            if (modal != null) {
                // Pending show coroutines are stopped so a late Show cannot reopen the modal after
                // this hide.
                _activeModals
                    .Where(x => x.First == modal)
                    .ForEach(x => StopCoroutine(x.Second));

                _activeModals.RemoveAll(x => x.First == modal);
                // Fires immediately, before the hide animation finishes.
                ModalHidden.Dispatch(this, modal);
            }
        }

        public void HidePopup<T>() where T : BaseUIView
        {
            var view = _instantiatedViews.OfType<T>().FirstOrDefault();

            if (view == null)
            {
                return;
            }

            _instantiatedViews.Remove(view);
            view.Close();
        }

        private static void OnSomeHideFinished(BaseUIView view)
        {
            // Unsubscribing first makes the handler run once per Hide request.
            view.UIHidden -= OnSomeHideFinished;
            view.gameObject.SetActive(false);
        }

        /// <summary>
        /// Очистить историю посещения вьюх.
        /// </summary>
        public void ClearHistory()
        {
            _linkStack.Clear();
        }

        /// <summary>
        /// Добавить текущий экран в историю.
        /// </summary>
        public void AddCurrentViewToHistory()
        {
            AddViewToHistory(CurrentView);
        }

        /// <summary>
        /// Добавить выбранный экран в историю.
        /// </summary>
        public void AddViewToHistory(BaseUIView view)
        {
            _linkStack.Push(view);

            var linkNames = string.Empty;
            _linkStack.ForEach(i => { linkNames += i.name; });
        }

        /// <summary>
        /// Перейти к прошлому переключенному экрану.
        /// Если история пуста - переключиться к указанному экрану.
        /// </summary>
        /// <typeparam name="T">Тип резервного экрана.</typeparam>
        /// <param name="overDraw">Параметр отвечает, следует ли скрывать текущий экран перед открытием целевого.
        /// true: не прятать.
        /// false: прятать.</param>
        /// <returns>Экран, на который перешли.</returns>
        public BaseUIView GoBackOrSwitchTo<T>(bool overDraw = false) where T : BaseUIView
        {
            if (_linkStack.Count <= 0)
            {
                // The fallback switch adds nothing to history.
                return SwitchTo<T>(overDraw);
            }

            // Popped before switching, and SwitchTo never pushes, so going back does not record
            // the view being left.
            var prevView = _linkStack.Pop();
            return SwitchTo(prevView, overDraw);
        }

        /// <summary>
        /// Перейти к прошлому переключенному экрану (если есть).
        /// </summary>
        /// <param name="overDraw">Параметр отвечает, следует ли скрывать текущий экран перед открытием целевого.
        /// true: не прятать.
        /// false: прятать.</param>
        /// <returns>Экран, на который перешли.</returns>
        public BaseUIView GoBack(bool overDraw = false)
        {
            if (_linkStack.Count <= 0)
            {
                return null;
            }

            var prevView = _linkStack.Pop();
            return SwitchTo(prevView, overDraw);
        }

        /// <summary>
        /// Проверка открыт ли экран.
        /// </summary>
        /// <typeparam name="T">Тип экрана.</typeparam>
        /// <returns>true: в данный момент экран открыт и показывается.
        /// false: в данный момент экран закрыт и не показывается.</returns>
        public bool IsShowing<T>() where T : BaseUIView
        {
            var viewPrefab = _viewList.OfType<T>().FirstOrDefault();
            if (viewPrefab == null)
            {
                return false;
            }

            // Same lookup as GetView, but it never creates an instance. Unlisted or
            // never-created views count as not showing.
            var view = _instantiatedViews.FirstOrDefault(i => i.GetType() == viewPrefab.GetType() && i.name.Contains(viewPrefab.name));

            if (view == null)
            {
                return false;
            }

            return view.IsShowing;
        }
    }
}
