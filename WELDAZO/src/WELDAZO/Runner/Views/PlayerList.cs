/*
 * Base for pooled, scrollable player lists built on an NGUI grid. Fill stores the entries and
 * rebuilds the rows at once if the list is active; otherwise OnEnable rebuilds them. A rebuild
 * returns the old rows to the pool, marks online status and pops one PlacePrefab row per entry. A
 * coroutine then keeps the panel hidden until the scroll view is usable, waits for the top-button
 * tween, repositions, may center on playerItemTransfrom, and raises LeaderboardFilled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static RalneVan.SdkMain;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public abstract class PlayerList<TView, TInfo> : MonoBehaviour where TView : PlayerRatingViewBase<TInfo> where TInfo : PlayerRatingInfo
	{
		[SerializeField]
		private UIGrid _grid;

		[SerializeField]
		private UIScrollView _scrollView;

		[SerializeField]
		private UIPlayTween _headerTween;

		[SerializeField]
		private TweenHeight _topButtonEnableTweener;

		private UIPanel _scrollViewPanel;

		/// <summary>
		/// Row to center on after a rebuild; centering is skipped while it is null.
		/// </summary>
		protected Transform playerItemTransfrom;

		private bool _isTopButtonEnabled;

		/// <summary>
		/// Busy flag that makes UpdateIsTopButtonEnabled coroutines run one at a time.
		/// </summary>
		private bool _isOnUpdateTopButtonEnabled;

		private IEnumerable<TInfo> _rates = Enumerable.Empty<TInfo>();

		protected abstract TView PlacePrefab
		{
			get;
		}

		public event Action<PlayerList<TView, TInfo>> LeaderboardFilled;

		private UIPanel ScrollViewPanel
		{
			get
			{
				if (!_scrollViewPanel)
				{
					_scrollViewPanel = _scrollView.GetComponent<UIPanel>();
				}
				return _scrollViewPanel;
			}
		}

		private IEnumerable<TInfo> Rates
		{
			get
			{
				return _rates;
			}
			set
			{
				if (_rates != value)
				{
					_rates = value;
					if (base.gameObject.activeInHierarchy)
					{
						UpdateRates(value);
					}
				}
			}
		}

		public bool IsTopButtonEnabled
		{
			get
			{
				return _isTopButtonEnabled;
			}
			set
			{
				if (_isTopButtonEnabled != value)
				{
					_isTopButtonEnabled = value;
					if (base.gameObject.activeInHierarchy)
					{
						StartCoroutine(UpdateIsTopButtonEnabled());
					}
				}
			}
		}

		/// <summary>
		/// Waits for any running instance, then plays the height tween toward the current flag.
		/// Panel anchors and scroll position are refreshed every frame until the tween stops.
		/// </summary>
		private IEnumerator UpdateIsTopButtonEnabled()
		{
			while (_isOnUpdateTopButtonEnabled)
			{
				yield return null;
			}
			_isOnUpdateTopButtonEnabled = true;
			Action updateScroll = delegate
			{
				ScrollViewPanel.UpdateAnchors();
				_scrollView.ResetPosition();
			};
			_topButtonEnableTweener.Play(_isTopButtonEnabled);
			while (_topButtonEnableTweener.playing)
			{
				updateScroll();
				yield return null;
			}
			updateScroll();
			_isOnUpdateTopButtonEnabled = false;
		}

		public void Fill(IEnumerable<TInfo> rates)
		{
			Rates = (rates ?? Enumerable.Empty<TInfo>());
		}

		protected virtual void PlacePrefabSetup(TView prefab, TInfo info, int gridPlace)
		{
			// Ranks start at 1, and rows at odd places (second, fourth, ...) get the dark
			// background.
			info.Rank = gridPlace + 1;
			prefab.SetData(info);
			prefab.SetDarkBackground(gridPlace % 2 != 0);
		}

		private void OnEnable()
		{
			// Coroutines stop when the object is disabled, which could leave the busy flag set, so
			// it is cleared here.
			_isOnUpdateTopButtonEnabled = false;
			UpdateRates(_rates);
			_headerTween.PlayForward();
		}

		private void UpdateRates(IEnumerable<TInfo> rates)
		{
			// Returns all existing rows to the pool, always taking the child at index 0.
			while (_grid.transform.childCount > 0)
			{
				PoolManagerSingleton.Push(_grid.GetChild(0).gameObject, true);
			}
			List<TInfo> rateList = rates.ToList();
			int place = 0;
			bool isReachable = RalneVan.SdkMain.Reachability.IsBratetorReachable();
			foreach (TInfo item in rateList)
			{
				// The signed-in player counts as online whenever the service is reachable. Others
				// also need a last-seen time less than 600 seconds ago, so 540 seconds qualifies
				// and 600 does not.
				if (Accounts.IsAuthenticated && item.PlayerUid == Accounts.MainAccount.User.Id)
				{
					item.Online = isReachable;
				}
				else
				{
					item.Online = (isReachable && (DateTime.UtcNow - item.PlayerLastSeenAt).TotalSeconds < 600.0);
				}
				TView component = PoolManagerSingleton.Pop(PlacePrefab.gameObject, Vector3.zero, _grid.transform, true).Instance.GetComponent<TView>();
				PlacePrefabSetup(component, item, place++);
			}
			if (base.gameObject.activeInHierarchy)
			{
				StartCoroutine(UpdateScroll());
			}
		}

		private IEnumerator UpdateScroll()
		{
			UIPanel panel = _grid.transform.parent.GetComponent<UIPanel>();
			// The list stays transparent until it is laid out and possibly recentered.
			panel.alpha = 0f;
			while (!_scrollView.enabled || !_scrollView.gameObject.activeInHierarchy)
			{
				yield return null;
			}
			yield return StartCoroutine(UpdateIsTopButtonEnabled());
			_grid.Reposition();
			_scrollView.ResetPosition();
			if (ShouldMove(panel) && playerItemTransfrom != null)
			{
				CenterOn(playerItemTransfrom);
				_scrollView.RestrictWithinBounds(true, false, true);
			}
			panel.alpha = 1f;
			this.LeaderboardFilled.Dispatch(this);
		}

		[ContextMenu("Show Top Button")]
		public void ShowTopButton()
		{
			IsTopButtonEnabled = true;
		}

		[ContextMenu("Hide Top Button")]
		public void HideTopButton()
		{
			IsTopButtonEnabled = false;
		}

		private void CenterOn(Transform target)
		{
			if (_scrollView != null && _scrollView.panel != null)
			{
				Vector3[] worldCorners = _scrollView.panel.worldCorners;
				// Midpoint of the panel's corners 0 and 2, in world space.
				Vector3 panelCenter = (worldCorners[2] + worldCorners[0]) * 0.5f;
				CenterOn(target, panelCenter, false);
			}
		}

		private void CenterOn(Transform target, Vector3 panelCenter, bool immediately = false)
		{
			if (target != null && _scrollView != null && _scrollView.panel != null)
			{
				Transform cachedTransform = _scrollView.panel.cachedTransform;
				Vector3 targetLocal = cachedTransform.InverseTransformPoint(target.position);
				Vector3 centerLocal = cachedTransform.InverseTransformPoint(panelCenter);
				Vector3 offset = targetLocal - centerLocal;
				if (!_scrollView.canMoveHorizontally)
				{
					offset.x = 0f;
				}
				if (!_scrollView.canMoveVertically)
				{
					offset.y = 0f;
				}
				offset.z = 0f;
				// Moving the panel by the offset and the clip offset by the same amount keeps the
				// clip window still while the content moves, so the target lands at the center on
				// each movable axis.
				cachedTransform.localPosition -= offset;
				Vector4 clipOffset = _scrollView.panel.clipOffset;
				clipOffset.x += offset.x;
				clipOffset.y += offset.y;
				_scrollView.panel.clipOffset = clipOffset;
			}
		}

		private bool ShouldMove(UIPanel panel)
		{
			Vector4 finalClipRegion = panel.finalClipRegion;
			Bounds bounds = panel.GetComponent<UIScrollView>().bounds;
			// Half the clip height, or the full screen height when the clip height is zero. With
			// clip center y 0 and height 400, content spanning -500 to 150 reaches below -200, so
			// the method returns true.
			float halfHeight = (!(finalClipRegion.w == 0f)) ? (finalClipRegion.w * 0.5f) : ((float)Screen.height);
			return bounds.min.y < finalClipRegion.y - halfHeight || bounds.max.y > finalClipRegion.y + halfHeight;
		}
	}
}
