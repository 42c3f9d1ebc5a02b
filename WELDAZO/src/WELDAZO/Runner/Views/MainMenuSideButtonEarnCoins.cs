/*
 * Side menu button that fades in only for the Whisles and Box ad states and shows the render and
 * icons that match the current state. Awake creates one render instance for each of those two
 * states. The AdState setter and OnEnable then turn each render and each Entry icon on only when
 * its state equals the current one.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class MainMenuSideButtonEarnCoins : MainMenuSideButton
    {
		[SerializeField] private Entry[] _icons;
		[SerializeField] private GameObject _whisleRenderPrefab;
		[SerializeField] private GameObject _boxRendererPrefab;

		private Dictionary<EarnCoinsVideoState, GameObject> _renders;
		private EarnCoinsVideoState _adState = EarnCoinsVideoState.No;

		protected override short TweenOrder { get { return 30; } }

		protected override void UpdateStateActions(State state) { }

		public EarnCoinsVideoState AdState
		{
			set
			{
				// Setting the same state again returns early, so the button does not fade a second
				// time.
				if (_adState == value)
					return;
				_adState = value;
				EnableWithFade(value == EarnCoinsVideoState.Whisles || value == EarnCoinsVideoState.Box);
				// Icons refresh right away only in the Out or FadeIn states; in other states they
				// keep their old look until the next OnEnable.
				if (CurrState == State.Out || CurrState == State.FadeIn)
					UpdateIcons();
			}
		}

		private void UpdateIcons()
		{
			foreach (var pair in _renders)
				pair.Value.SetActive(pair.Key == _adState);
			foreach (var pair in _icons)
				pair.obj.SetActive(pair.state == _adState);
		}

		private void OnEnable()
		{
			// Only Whisles and Box have renders, so in any other state enabling the button leaves
			// the icons as they were.
			if (_renders.ContainsKey(_adState))
				UpdateIcons();
		}

		protected override void Awake()
		{
			base.Awake();
			_renders = new Dictionary<EarnCoinsVideoState, GameObject>()
				{
					{EarnCoinsVideoState.Whisles, Instantiate(_whisleRenderPrefab)},
					{EarnCoinsVideoState.Box, Instantiate(_boxRendererPrefab)},
				};
		}

		[Serializable]
		public struct Entry
		{
			public EarnCoinsVideoState state;
			public GameObject obj;
		}
	}
}
