/*
 * Shared row view for player ratings, showing avatar, name, rank and an online mark. A style made
 * of me, top and dark flags picks the backgrounds and which of the four name labels is visible.
 * The non-generic base holds the Style struct, so it can be named without a type argument.
 */
using System;
using static RalneVan.SdkMain;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class PlayerRatingViewBase : MonoBehaviour
	{
		public struct Style : IEquatable<Style>
		{
			public readonly bool isMe;

			public readonly bool isTop;

			public readonly bool isDark;

			public Style(bool isMe, bool isTop = false, bool isDark = false)
			{
				this.isMe = isMe;
				this.isTop = isTop;
				this.isDark = isDark;
			}

			public bool Equals(Style other)
			{
				return isMe == other.isMe && isTop == other.isTop && isDark == other.isDark;
			}

			public override string ToString()
			{
				return string.Format("PlayerRatingViewBase.Style: isMe: {0}, isTop: {1}, isDark: {2}", isMe.ToString(), isTop.ToString(), isDark.ToString());
			}
		}
	}
	public class PlayerRatingViewBase<T> : PlayerRatingViewBase where T : PlayerRatingInfo
	{
		[SerializeField]
		private UITexture _avatar;

		[SerializeField]
		private UILabel _name;

		[SerializeField]
		private UILabel _name_Me;

		[SerializeField]
		private UILabel _name_Top;

		[SerializeField]
		private UILabel _name_Me_Top;

		[SerializeField]
		private UILabel _rank;

		[SerializeField]
		private GameObject _darkBG;

		[SerializeField]
		private GameObject _selectedBG;

		[SerializeField]
		private GameObject _onlineMark;

		private Style _style;

		public Style CurrStyle
		{
			get
			{
				return _style;
			}
			set
			{
				// Visuals update only when the style changes; OnEnable reapplies them.
				if (!_style.Equals(value))
				{
					_style = value;
					UpdateStyle();
				}
			}
		}

		private void UpdateStyle()
		{
			_darkBG.SetActive(_style.isDark);
			_selectedBG.SetActive(_style.isMe);
			// Exactly one of the four name labels is active for each combination of isMe and
			// isTop.
			_name.gameObject.SetActive(!_style.isMe && !_style.isTop);
			_name_Me.gameObject.SetActive(_style.isMe && !_style.isTop);
			_name_Top.gameObject.SetActive(!_style.isMe && _style.isTop);
			_name_Me_Top.gameObject.SetActive(_style.isMe && _style.isTop);
		}

		protected virtual void OnEnable()
		{
			UpdateStyle();
		}

		public virtual void SetData(T info)
		{
			_avatar.mainTexture = info.Avatar;
			// The name goes into all four labels, so a later style change needs no new text.
			UILabel[] labels = new UILabel[4]
			{
				_name_Me,
				_name,
				_name_Me_Top,
				_name_Top
			};
			Array.ForEach(labels, delegate(UILabel l)
			{
				l.SetText(info.PlayerName);
			});
			_rank.SetText(info.Rank);
			_onlineMark.SetActive(info.Online);
		}

		public void SetDarkBackground(bool odd)
		{
			// Keeps isMe and isTop and replaces only the dark flag.
			CurrStyle = new Style(CurrStyle.isMe, CurrStyle.isTop, odd);
		}
	}
}
