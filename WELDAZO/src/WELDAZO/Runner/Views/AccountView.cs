/*
 * Account screen view. It holds the name label and avatar texture, turns button presses into
 * events, and raises Updated once per frame. Avatar is a resource path; the texture set on the
 * widget in the scene becomes the fallback when that path does not load.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class AccountView : FocusableUiView
	{
		[SerializeField]
		private UIButton _create;

		[SerializeField]
		private UIButton _facebook;

		[SerializeField]
		private UILabel _name;

		[SerializeField]
		private UITexture _avatar;

		[SerializeField]
		private UIWidget _enterYouNickname;

		private Texture _defaultAvatarTexture;

		private string _avatarPath;

		public event Action FacebookButtonPressed;

		public event Action AvatarButtonPressed;

		public event Action Updated;

		public string Name
		{
			get
			{
				return _name.text;
			}
			set
			{
				_name.text = value;
			}
		}

		public string Avatar
		{
			get
			{
				return _avatarPath;
			}
			set
			{
				SetAvatar(value);
			}
		}

		public bool EnableSubmitButton
		{
			set
			{
				_create.isEnabled = value;
			}
		}

		public bool ShowEnterYourName
		{
			set
			{
				_enterYouNickname.gameObject.SetActive(value);
			}
		}

		public void OnFacebookButton()
		{
			FacebookButtonPressed.Dispatch();
		}

		public void OnAvatarButton()
		{
			AvatarButtonPressed.Dispatch();
		}

		public void OnNameChanged()
		{
			
		}

		/// <summary>
		/// Only the create and Facebook buttons are reported to the base view.
		/// </summary>
		protected override IEnumerable<UIWidgetContainer> Buttons
		{
			get
			{
				yield return _create;
				yield return _facebook;
			}
		}

		protected override void EnableButtonsActions(bool enable)
		{
		}

		protected override void Awake()
		{
			base.Awake();
			// Must run before any Avatar is assigned, since SetAvatar falls back to this captured
			// texture.
			_defaultAvatarTexture = _avatar.mainTexture;
		}
			
		protected override void OnShowFinished()
		{
			base.OnShowFinished();
			OnNameChanged();
		}

		private void SetAvatar(string avatarUrl)
		{
			if (_avatarPath != avatarUrl)
			{
				_avatarPath = avatarUrl;
				_avatar.mainTexture = Resources.Load<Texture2D>(avatarUrl) ?? _defaultAvatarTexture;
			}
		}

		private void Update()
		{
			// Fires every frame while the component is enabled.
			Updated.Dispatch();
		}
	}
}
