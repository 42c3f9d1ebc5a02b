/*
 * One selectable avatar tile. Start loads its texture from Resources by the Avatar path, keeping
 * the existing texture if none is found, and a press reports the path only while the toggle is on.
 */
using System;
using JetBrains.Annotations;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class AccountAvatarSelectorItem : MonoBehaviour
	{
		[SerializeField]
		private UITexture _avatar;

		[SerializeField]
		private UIToggle _toggle;

		public event Action<string> Pressed;
		
		public string Avatar { get; set; }

		public bool Selected
		{
			set
			{
				_toggle.Set(value);
			}
		}

		public void OnAvatarPress()
		{
			if (_toggle.value)
			{
				Pressed.Dispatch(Avatar);
			}
		}

		[UsedImplicitly]
		private void Start()
		{
			var texture = Resources.Load<Texture2D>(Avatar);
			if (texture != null)
			{
				_avatar.mainTexture = texture;
			}
		}
	}
}
