/*
 * Avatar picker screen. On Start it builds one grid item per path in Avatars, and pressing an item
 * sets NewAvatar. CurrentAvatar and NewAvatar are resource paths whose textures fill the two
 * preview widgets, falling back to a default texture. When the show animation finishes, the item
 * matching CurrentAvatar is selected and the scroll view centers on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class AccountAvatarSelectorView : FocusableUiView
	{
		[SerializeField]
		private UIButton[] _buttons;

		[SerializeField]
		private UITexture _currentAvatar;

		[SerializeField]
		private UITexture _newAvatar;

		[SerializeField]
		private UIGrid _avatarsGrid;

		[SerializeField]
		private UIScrollView _avatarsScroll;

		[SerializeField]
		private AccountAvatarSelectorItem _avatarsGridItem;

		[SerializeField]
		private Texture _defaultAvatarTexture;

		private string _curentAvatarPath;

		private string _newAvatarPath;


		public string CurrentAvatar
		{
			get
			{
				return _curentAvatarPath;
			}
			set
			{
				SetCurrentAvatar(value);
			}
		}

		public string NewAvatar
		{
			get
			{
				return _newAvatarPath;
			}
			set
			{
				SetNewAvatar(value);
			}
		}


		/// <summary>
		/// Must be assigned before Start runs, since Start passes it to FillAvatars.
		/// </summary>
		public IEnumerable<string> Avatars
		{
			private get;
			set;
		}

		protected override IEnumerable<UIWidgetContainer> Buttons
		{
			get
			{
				return _buttons;
			}
		}

		protected override void EnableButtonsActions(bool enable)
		{
			
		}
			
		protected override void Awake()
		{
			base.Awake();
			// Both previews show the default texture until a path is set.
			_currentAvatar.mainTexture = _defaultAvatarTexture;
			_newAvatar.mainTexture = _defaultAvatarTexture;
		}

		protected override void Start()
		{
			base.Start();
			StartCoroutine(FillAvatars(Avatars));
		}

		private IEnumerator FillAvatars(IEnumerable<string> avatars)
		{
			_avatarsScroll.ResetPosition();
			foreach (var avatar in avatars)
			{
				var item = NGUITools.AddChild(_avatarsGrid.gameObject, _avatarsGridItem.gameObject).GetComponent<AccountAvatarSelectorItem>();
				item.Avatar = avatar;
				item.Pressed += OnAvatarPressed;
			}
			// After repositioning, the coroutine waits one frame and resets the scroll view again,
			// so the second reset runs after the frame in which the grid was laid out.
			_avatarsGrid.Reposition();
			yield return null;
			_avatarsScroll.ResetPosition();
		}

		protected override void OnShowFinished()
		{
			var children = _avatarsGrid.GetComponentsInChildren<AccountAvatarSelectorItem>();
			var child = children.FirstOrDefault(x => x.Avatar == CurrentAvatar);
			if (child != null)
			{
				child.Selected = true;
				_avatarsScroll.centerOnChild.CenterOn(child.transform);
			}
			else
			{
				children.FirstOrDefault(x => x.Selected = false);
				_avatarsScroll.centerOnChild.CenterOnChild(0, false);
			}
		}

		private void OnAvatarPressed(string avatarPath)
		{
			SetNewAvatar(avatarPath);
		}

		private void SetCurrentAvatar(string curentAvatarPath)
		{
			// Reloads only when the path changes. Resources.Load returns null for an unknown path,
			// which selects the default texture.
			if (_curentAvatarPath != curentAvatarPath)
			{
				_curentAvatarPath = curentAvatarPath;
				_currentAvatar.mainTexture = Resources.Load<Texture2D>(_curentAvatarPath) ?? _defaultAvatarTexture;
			}
		}

		private void SetNewAvatar(string newAvatarPath)
		{
			if (_newAvatarPath != newAvatarPath)
			{
				_newAvatarPath = newAvatarPath;
				_newAvatar.mainTexture = Resources.Load<Texture2D>(_newAvatarPath) ?? _defaultAvatarTexture;
			}
		}
	}
}
