/*
 * Shows one award card in either of two forms. FillCommon handles counter awards with a header, a
 * description holding the target count, stars for unlocked levels and a cup. FillCollect handles
 * collection awards, showing four item icons and a box image instead. Both then pick one of three
 * states from the progress data (fully completed, reward waiting to be received, or still
 * progressing) and enable the matching group while disabling the others. The receive and share
 * buttons raise events carrying the award id stored by the last fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Utils;
using UnityEngine;
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Runner.Views
{
	class AwardItemView : MonoBehaviour
	{
		[SerializeField]
		private Collection _collectGroup;

		[SerializeField]
		private Complete _completeGroup;

		[SerializeField]
		private UILabel _description;

		[SerializeField]
		private UILabel  _header;

		[SerializeField]
		private Progress _progressGroup;

		[SerializeField]
		private GameObject[] _stars;

		[SerializeField]
		private GameObject _cup;

		/// <summary>
		/// Taken in Awake from a component on the same object; it supplies the normal and disabled
		/// icon colors.
		/// </summary>
		private IconStateColors _collectItemsColors;

		public event Action<string> BtnReceiveClicked;

		public event Action<string> BtnShareClicked;

		private string _awardId;

		public void BtnReceiveClick()
		{
			BtnReceiveClicked.Dispatch(_awardId);
		}

		public void BtnShareClick()
		{
			BtnShareClicked.Dispatch(_awardId);
		}

		public void FillCommon(CommonAward award, AwardProgressData progress, bool loggedIn)
		{
			_awardId = award.Id;
			_header.SetText(Localization.Get(award.HeaderKey));
			// Target count for the current level, clamped to the last entry: with counts [10, 50,
			// 100] and level 3, the target is 100.
			int ccount = (award.ConditionCount.Length > progress.UnlockedRewardLevel)
							? award.ConditionCount[progress.UnlockedRewardLevel]
							: award.ConditionCount[award.ConditionCount.Length - 1];
			_description.SetText(string.Format(Localization.Get(award.GetPluralDescriptionKey(progress.UnlockedRewardLevel)), ccount));
			_description.enabled = true;
			_collectGroup.Disable();
			_cup.SetActive(true);
			for (int i = 0; i < _stars.Length; i++)
			{
				// Level 2 lights the first two stars.
				_stars[i].SetActive(i < progress.UnlockedRewardLevel);
			}
			if (award.MaxRewardLevel <= progress.UnlockedRewardLevel) // level completed
			{
				_progressGroup.Disable();
				// Not being logged in counts as shared, so the share button appears only for a
				// logged-in player who has not shared.
				_completeGroup.Fill(true, (!loggedIn || progress.Shared));
			}
			else if (progress.RecievedLevel > progress.UnlockedRewardLevel) // reward received, next level reward is unlocked
			{
				_progressGroup.Disable();
				_completeGroup.Fill(false, false, award.GetReward(progress.UnlockedRewardLevel));
			}
			else  // progressing to next level
			{
				_completeGroup.Disable();
				// Percent of the current target: 25 of 50 gives 50. Awards without partial
				// progress always show 0.
				_progressGroup.Fill(award.GetReward(progress.UnlockedRewardLevel),
						award.NoPartialProgress ? 0 : (int)(progress.ProgressCounter * 100f / (ccount)));
			}
		}

		public void FillCollect(CollectAward award, AwardProgressData progress, Tuple<List<CollectionItem>, Dictionary<string, int>> colInfo, bool loggedIn)
		{
			_awardId = award.Id;
			_header.SetText(Localization.Get(award.HeaderKey));
			_description.enabled = false;
			_collectGroup.Fill(colInfo, award.Box, _collectItemsColors);
			_cup.SetActive(false);
			if (award.MaxRewardLevel <= progress.UnlockedRewardLevel) // level completed
			{
				_progressGroup.Disable();
				_completeGroup.Fill(true, (!loggedIn || progress.Shared));
			}
			else if (progress.RecievedLevel > progress.UnlockedRewardLevel) // reward received, next level reward is unlocked
			{
				// Once the reward is received, all icons are shown in the normal color.
				_collectGroup.LightAll(_collectItemsColors);
				_progressGroup.Disable();
				_completeGroup.Fill(false, false, award.GetReward(progress.UnlockedRewardLevel));
			}
			else // progressing to next level
			{
				// Progress is the number of counts above zero times 100 over the size of the item
				// list, in integer math: 3 of 4 gives 75.
				_completeGroup.Disable();
				_progressGroup.Fill(award.GetReward(progress.UnlockedRewardLevel),
						colInfo.Second.Values.Count(x => x > 0) * 100 / colInfo.First.Count);
			}
		}

		private void Awake()
		{
			_collectItemsColors = GetComponent<IconStateColors>();
		}

		[Serializable]
		private class Collection
		{
			[SerializeField]
			private string _standartBoxSprite;

			[SerializeField]
			private string _goldBoxSprite;

			public UISprite BoxImage;

			public GameObject Root;

			public UISprite[] Icons = new UISprite[4];

			public UILabel[] Counters = new UILabel[4];

			public void Disable()
			{
				Root.SetActive(false);
			}

			/// <summary>
			/// Expects at least four items in info.First. An item missing from the count dictionary
			/// gets zero, which greys its icon and hides its counter.
			/// </summary>
			public void Fill(Tuple<List<CollectionItem>, Dictionary<string,int>> info, CollectAward.BoxType box, IconStateColors iconColors)
			{
				BoxImage.spriteName = ((box == CollectAward.BoxType.Standart) ? _standartBoxSprite : _goldBoxSprite);
				for (int i = 0; i < 4; ++i)
				{
					var item = info.First[i];
					Icons[i].spriteName = item.SpriteName;
					int cnt;
					info.Second.TryGetValue(item.Id, out cnt);
					Icons[i].color = (cnt > 0) ? iconColors.Normal : iconColors.Disabled;
					Counters[i].gameObject.SetActive((cnt > 0));
					Counters[i].SetText(cnt);
				}
				Root.SetActive(true);
			}

			public void LightAll(IconStateColors _iconColors)
			{
				for (int i = 0; i < 4; ++i)
				{
					Icons[i].color = _iconColors.Normal;
				}
				Root.SetActive(true);
			}
		}

		[Serializable]
		private class Progress
		{
			public UIProgressBar ProgressBar;

			public UILabel Progresslabel;

			public UILabel RewardsCount;

			public GameObject Root;

			public void Disable()
			{
				Root.SetActive(false);
			}

			/// <summary>
			/// progressPercent is on a 0 to 100 scale; the bar takes the same value divided by 100.
			/// </summary>
			public void Fill(int rewardCount, float progressPercent)
			{
				RewardsCount.SetText(rewardCount);
				Progresslabel.SetText(progressPercent + "%");
				ProgressBar.value = progressPercent / 100f;
				Root.SetActive(true);
			}
		}

		[Serializable]
		private class Complete
		{
			public UILabel BtnRewardLabel;

			public UIButton CompleteBtn;

			public GameObject CompletedLabel;

			public GameObject ShareBtn;

			public GameObject Root;

			public void Disable()
			{
				Root.SetActive(false);
			}

			/// <summary>
			/// Completed and shared shows the done label, completed but not shared shows the share
			/// button, and otherwise neither is shown. The collect button with its reward count
			/// appears only when not completed.
			/// </summary>
			public void Fill(bool completed, bool shared, int rewardCount = 0)
			{
				BtnRewardLabel.SetText(String.Format(Localization.Get("ANC_COLLECT"), rewardCount));
				BtnRewardLabel.enabled = !completed;
				if (completed)
				{
					if (shared)
					{
						CompletedLabel.SetActive(true);
						ShareBtn.SetActive(false);
					}
					else
					{
						CompletedLabel.SetActive(false);
						ShareBtn.SetActive(true);
					}
				}
				else
				{
					CompletedLabel.SetActive(false);
					ShareBtn.SetActive(false);
				}
				CompleteBtn.gameObject.SetActive(!completed);
				Root.SetActive(true);
			}
		}
	}
}
