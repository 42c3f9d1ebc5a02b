/*
 * Shows a full-screen prize poster with an optional character model posed in a mount and up to
 * four or five reward items. Each item is a prefab popped from the object pool and given an "x"
 * count label. SetCharacter switches to the character panel and grid container, so it must run
 * before SetData for the grid layout; if SetData runs first, it uses the characterless panel and
 * table container. Show and HideView play tween groups by name, and the Facebook and cancel
 * actions become the ConnectFacebook and Close events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity.Extensions;
using WELDAZO.Unity.ObjectPool;
using WELDAZO.Unity.Utils;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class FacebookPosterView : FocusableUiView
	{
		public enum FromScreen
		{
			None,
			MainMenu,
			GameCenter
		}

		[SerializeField]
		private Transform _charMount;

		[SerializeField]
		private UILabel _characterName;

		[SerializeField]
		private GameObject _characterPrizePanel;

		[SerializeField]
		private GameObject _characterlessPrizePanel;

		[SerializeField]
		private GameObject _shieldsPrefab;

		[SerializeField]
		private GameObject _coinsPrefab;

		[SerializeField]
		private GameObject _scoreboostPrefab;

		[SerializeField]
		private GameObject _whistlesPrefab;

		[SerializeField]
		private GameObject _superkickPrefab;

		[SerializeField]
		private UIWidgetContainer _tableContainer;

		[SerializeField]
		private UIWidgetContainer _gridContainer;

		[SerializeField]
		private Color _gray;

		[SerializeField]
		private Color _blue;

		/// <summary>
		/// Chosen layout container; null until SetCharacter or the first SetData picks one.
		/// </summary>
		private UIWidgetContainer _currentConatiner;

		[SerializeField]
		private string _rateGamePoseKey = "RateGamePose";

		public FromScreen From;

		public override bool IsFullScreen
		{
			get
			{
				return true;
			}
		}

		protected override IEnumerable<UIWidgetContainer> Buttons
		{
			get
			{
				// Every UIButton under this object, searched on each read.
				return base.GetComponentsInChildren<UIButton>();
			}
		}

		public event Action ConnectFacebook;

		public event Action Close;

		protected override void EnableButtonsActions(bool enable)
		{
		}

		public override void Show()
		{
			// Only the first tween in the "Show" group plays; the break ends the loop after it.
			foreach (UIPlayTween item in base.GetComponents<UIPlayTween>().Where((UIPlayTween tween) => tween.tweenGroupName == "Show"))
			{
				item.Play(true);
				break;
			}
			base.Show();
		}

		public void HideView()
		{
			foreach (UIPlayTween item in base.GetComponents<UIPlayTween>().Where((UIPlayTween tween) => tween.tweenGroupName == "Hide"))
			{
				item.Play(true);
				break;
			}
		}

		public void SetData(List<Tuple<string, int>> rewards)
		{
			// No character was set, so the characterless table layout is used.
			if (_currentConatiner == null)
			{
				_currentConatiner = _tableContainer;
				_characterlessPrizePanel.SetActive(true);
				_characterPrizePanel.SetActive(false);
			}
			bool isGrid = _currentConatiner == _gridContainer;
			// The grid holds at most 4 items and the table 5. Rewards with an unknown id are
			// skipped but still use up a slot: with ids Gold, X, Shield, Medal, Toot, Gold in
			// table mode, only indices 0 to 4 are tried, so four items appear.
			for (int i = 0; i < rewards.Count; i++)
			{
				if (isGrid && i >= 4)
				{
					break;
				}
				if (!isGrid && i >= 5)
				{
					break;
				}
				Tuple<string, int> reward = rewards[i];
				GameObject prefab = GetPrefab(reward.First);
				if (!(prefab == null))
				{
					GameObject instance = PoolManagerSingleton.Pop(prefab, Vector3.zero, _currentConatiner.transform, true).Instance;
					UILabel countLabel = instance.GetComponentInChildren<UILabel>();
					countLabel.text = "x" + reward.Second;
					// Item plates are gray in the grid layout and blue in the table layout.
					instance.FindChild("ItemPlate").GetComponent<UISprite>().color = ((!isGrid) ? _blue : _gray);
				}
			}
		}

		public void SetCharacter(string character, GameObject player)
		{
			_currentConatiner = _gridContainer;
			_characterlessPrizePanel.SetActive(false);
			_characterPrizePanel.SetActive(true);
			_characterName.SetText(Localization.Get(character));
			player.transform.SetParent(_charMount);
			player.transform.localScale = new Vector3(1f, 1f, 1f);
			// The chained assignment sets both local position and local rotation angles to zero.
			player.transform.localPosition = (player.transform.localEulerAngles = Vector3.zero);
			player.GetComponent<Animator>().Play(_rateGamePoseKey);
		}

		public void OnFacebook()
		{
			this.ConnectFacebook.Dispatch();
		}

		private GameObject GetPrefab(string id)
		{
			GameObject result = null;
			switch (id)
			{
			case "Gold":
				result = _coinsPrefab;
				break;
			case "Toot":
				result = _whistlesPrefab;
				break;
			case "Shield":
				result = _shieldsPrefab;
				break;
			case "ElletraLogo":
				result = _superkickPrefab;
				break;
			case "Medal":
				result = _scoreboostPrefab;
				break;
			}
			return result;
		}

		public override void OnCancel()
		{
			this.Close.Dispatch();
		}
	}
}
