/*
 * Drives a full-screen loading view. Show preloads the pooled objects. The view can hold a splash
 * prefab and fills a progress bar toward the highest milestone reported. After a level loads, it
 * waits until the minimum hold time has passed since the show finished and the bar is full, then
 * hides the splash and reports Loaded. The Action callback gets ShowFinished, HideFinished and
 * Loaded in turn.
 */
using System;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace WELDAZO.Runner.Views
{
	public class LoaderView : BaseUIView
	{
		/// <summary>
		/// Fill gained per second of unscaled time; 0.05 takes 20 seconds to fill the whole bar.
		/// </summary>
		[SerializeField] private float _progressIterationTime = 0.05f;
	    [SerializeField] private Transform _fade;
		[SerializeField] private float _minHoldTime;
		[SerializeField] private UIButton _button;
		[SerializeField] private TweenAlpha _labelTweenAlpha;
		[SerializeField] private UILabel _version;
		[SerializeField] public PoolPreloadInterface PoolInterface;
		[SerializeField] private UISprite _progressBar;

		private float _targetMilestone;
		private float _showFinishedTime;
		private GameObject _splash;

		[Inject] public IPoolManager PoolManager { get; set; }

		public Action<LoaderAction> Action { get; set; }
		
		public override bool IsFullScreen { get { return true; } }
	
		public bool ProgressBarFilled { get; private set; }

		public override void Show()
		{
			base.Show();

			if (_version != null)
				_version.gameObject.SetActive(false);
			PoolManager.PreloadStacks(PoolInterface.PreloadData, false, true, true);
		}

		protected override void OnShowFinished()
		{
			_button.enabled = true;
			_labelTweenAlpha.PlayForward();
			// Marks the start of the minimum hold window that LazyWasLoaded waits on.
			_showFinishedTime = Time.unscaledTime;

			Action.Dispatch(LoaderAction.ShowFinished);
			
			base.OnShowFinished();
		}

		protected override void OnHideFinished()
		{
			Action.Dispatch(LoaderAction.HideFinished);
			
			base.OnHideFinished();
		}

		/// <summary>
		/// Loads the prefab by Resources path and places it under the fade object at its origin
		/// with unit scale. A null or empty path is ignored.
		/// </summary>
		public void ShowSplash(string splash)
		{
			if (string.IsNullOrEmpty(splash)) return;

			_splash = Instantiate(Resources.Load<GameObject>(splash));
			_splash.transform.SetParent(_fade);
			_splash.transform.localScale = Vector3.one;
			_splash.transform.localPosition = Vector3.zero;
		}

		public void HideSplash()
		{
			// The fade object must carry a TweenAlpha component.
			var fadeTweenAlpha = _fade.gameObject.GetComponent<TweenAlpha>();
			fadeTweenAlpha.PlayForward();
		}

		public override void Hide(IEnumerator hideCoroutine)
		{
			base.Hide(hideCoroutine);
		}

		/// <summary>
		/// Milestones only move up; a lower value than the current target is ignored.
		/// </summary>
		public void SetMilestone(float progress)
		{
			if (progress > _targetMilestone)
			{
				_targetMilestone = progress;
			}
		}

		public void StartAnimation()
		{
			StartCoroutine (LazyAnimate ());
		}

		/// <summary>
		/// Waits for the first positive milestone. Then it adds fill each frame only while the fill
		/// is below the target, so the bar pauses at each milestone. It becomes full only once a
		/// milestone of 1 is reached.
		/// </summary>
		private IEnumerator LazyAnimate()
		{
			while (_targetMilestone <= 0f)
			{
				yield return null;
			}

			while(_progressBar.fillAmount < 1f)
			{
				if (_progressBar.fillAmount < _targetMilestone)
				{
					// A single step can go a little past the target, because fill is added before
					// it is checked again.
					_progressBar.fillAmount += Time.unscaledDeltaTime * _progressIterationTime;
				}
				yield return null;
			}

			ProgressBarFilled = true;
		}

        /// <summary>
        /// Unity calls this after each scene load.
        /// </summary>
        private void OnLevelWasLoaded(int levelNum)
        {
			StartCoroutine (LazyWasLoaded ());
        }

		/// <summary>
		/// Loaded is sent only after both the hold time has passed and the bar is full; one extra
		/// frame passes before the splash is hidden.
		/// </summary>
		private IEnumerator LazyWasLoaded()
		{
			while (Time.unscaledTime < _showFinishedTime + _minHoldTime)
			{
				yield return null;
			}

			while (_progressBar.fillAmount < 1f)
			{
				yield return null;
			}

			yield return null;

			if (_splash != null)
			{
				_splash.SetActive(false);
			}

			Action.Dispatch(LoaderAction.Loaded);
		}
	}
}
