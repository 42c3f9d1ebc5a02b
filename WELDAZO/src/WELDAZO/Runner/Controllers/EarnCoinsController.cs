/*
 * Drives the earn-coins feature. It maps the ad controller's rewarded-video state to an
 * EarnCoinsVideoState, grants rewards when a video pays out, and tracks one-time bonus links whose
 * ids are kept as a JSON list in player prefs. The constructor starts Scenario, which waits for
 * injection and the runner config, loads the link table, then subscribes SetCurrState to ad state
 * changes. CurrState and AvailableLinks both feed UpdateCurrState, which derives IsUserNotified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using fastJSON;
using RalneVan;
using static RalneVan.SdkMain;
using strange.extensions.injector.api;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Utils;
using WELDAZO.Runner.Views;
using WELDAZO.Unity.PlayerPrefsParameters;
using UnityEngine;
using Exception = System.Exception;

namespace WELDAZO.Runner.Controllers
{
	public class EarnCoinsController
	{
		private readonly List<EarnCoinsLinksConfigTable.Entry> _linksCfg = new List<EarnCoinsLinksConfigTable.Entry>();

		private bool _isFirstTimeNotified = false;
		private bool _isUserNotified;

		private EarnCoinsVideoState _state;
		public event Action<EarnCoinsController, EarnCoinsVideoState> CurrStateChanged;

		[Inject] public IAdController Ad { private get; set; }
		[Inject] public GetEarnCoinsAwardSignal GetEarnCoinsAwardSignal { private get; set; }
		[Inject] public AwardDoubleCoinsSignal AwardDoubleCoinsSignal { private get; set; }
		[Inject("Shop")] public IShopController Shop { private get; set; }
		[Inject] public StatsSender Stats { private get; set; }
		[Inject] public IInventory Inventory { private get; set; }
		[Inject] public IGiftGenerator GiftGenerator { private get; set; }
		[Inject] public IGameState GameState { private get; set; }
		[Inject] public IRootUIViewManager ViewManager { private get; set; }
		[Inject] public IBagGiftOpeningController BagOpeningController { private get; set; }
		[Inject] public IRunnerConfig RunnerConfig { private get; set; }
		[Inject] public SaveDataSignal SaveGame { private get; set; }
		[Inject] public IRunnerFacebookHelper Facebook { private get; set; }

		public EarnCoinsVideoState CurrState
		{
			get { return _state; }
			private set
			{
				if (_state == value)
					return;
				var prev = _state;
				_state = value;
				UpdateCurrState(value);
				// Listeners get the previous state, and the new one is read from CurrState. The
				// notification flag is recomputed first, so it is already current when they run.
				CurrStateChanged.Dispatch(this, prev);
			}
		}

		public event Action<EarnCoinsController> IsUserNotifiedChanged;

		public bool IsUserNotified
		{
			get { return _isUserNotified; }
			private set
			{
				if (_isUserNotified == value)
					return;
				_isUserNotified = value;
				IsUserNotifiedChanged.Dispatch(this);
			}
		}

		public void SetUserNotified()
		{
			IsUserNotified = _isFirstTimeNotified = true;
		}

		/// <summary>
		/// Time of the last rewarded video that paid the daily award. It is compared against
		/// today's midnight to decide whether the next video counts as the daily one.
		/// </summary>
		private readonly PlayerPrefsParameter<DateTime> _lastDailyVideoTime = PlayerPrefsParameters.CreateDateTime("Daily_video_last_check_timestamp");

		public DateTime LastDailyVideoTime { get { return _lastDailyVideoTime.Value; } }

		/// <summary>
		/// Does nothing until the ad system is initialised. A video that is not ready is cached
		/// instead, and the outcome arrives later through SetCurrState.
		/// </summary>
		public void TryToShowEarnCoinsVideo()
		{
			if (!Ad.IsInited)
				return;

			if (Ad.GetEarnCoinsAdState() == TAdState.adReadyToShow)
			{
				Ad.StartShowingEarnCoinsAd();
			}
			else
			{
				Ad.StartCacheVideo();
			}
		}

		public event Action<EarnCoinsController> AvailableLinksChanged;
		private ReadOnlyCollection<int> _availableLinks = new List<int>().AsReadOnly();
		public ReadOnlyCollection<int> AvailableLinks
		{
			get { return _availableLinks; }
			private set
			{
				// The check compares references, and UpdateAvailableLinks always builds a new
				// collection, so every call of it raises AvailableLinksChanged.
				if (value == _availableLinks)
					return;
				_availableLinks = value;
				UpdateCurrState(CurrState);
				AvailableLinksChanged.Dispatch(this);
			}
		}

		public event Action<EarnCoinsController, ushort, Action> LinkJumped;

		/// <summary>
		/// Returns false if no link matches the shop lot, if the server is unreachable (after a
		/// no-internet popup), or if the link id is already in Save. Otherwise it raises LinkJumped
		/// with the reward amount, records the id, sends stats, saves the game and opens the link.
		/// </summary>
		public bool TryToJumpLink(int shopLotId)
		{
			var link = _linksCfg.FirstOrDefault(l => l.shopLotId == shopLotId);

			if (link == null)
				return false;

			if (!Reachability.IsBratetorReachable())
			{
				var modal = ViewManager.ShowModal<MessagePopupView>();
				modal.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
				return false;
			}

			var save = Save;

			if (save.Contains(link.id))
				return false;

			ViewManager.ShowModal<LoadingPopupView>();

			if (LinkJumped != null)
			{
				LinkJumped(this, (ushort)link.amount, () =>
				{
					      ViewManager.GoBackOrSwitchTo<MainMenuView>(false);
				});
			}

			// Assigning the list back through the setter is what writes the JSON to prefs and
			// refreshes AvailableLinks. Adding to the list alone persists nothing.
			save.Add(link.id);
			Save = save;

			Stats.SendEarnCoinsEvent("BL_BonusLink", new Dictionary<string, string>
			{
				{ "resource", link.id },
				{ "url", link.link },
				{ "reward_count", link.amount.ToString() },
				{ "reward_type", TimeRewardType.Coin.ToString() },
			});
			Stats.OnUserPressedButton("BL_" + link.id, "EarnCoins");

			SaveGame.Dispatch();

			RunnerContext.MonoInstance.StartCoroutine(JumpToLinkAsync(link.link));
			return true;
		}

		internal CloudSaveController.EarnCoinsSave GetSave()
		{
			var cloudSave = new CloudSaveController.EarnCoinsSave();
			cloudSave.JumpedLinks.AddRange(Save);
			return cloudSave;
		}

		private List<string> _saveCache;

		/// <summary>
		/// Parsed once and then cached. If there is no stored data, or the data fails to parse, a
		/// fresh empty list is returned and nothing is cached, so edits to it are lost unless the
		/// list is assigned back.
		/// </summary>
		public List<string> Save
		{
			get
			{
				if (_saveCache != null)
					return _saveCache;
				if (!_save.HasAnyData)
					return new List<string>();
				try
				{
					_saveCache = JSON.Instance.ToObject<List<string>>(_save.Value);
					return _saveCache;
				}
				catch (Exception)
				{
					_saveCache = null;
				}
				return new List<string>();
			}
			set
			{
				_save.Value = JSON.Instance.ToJSON(value.ToList());
				_saveCache = value;
				UpdateAvailableLinks();
			}
		}

		public void Reload()
		{
			_saveCache = null;
		}

		private readonly PlayerPrefsParameter<string> _save = PlayerPrefsParameters.CreateString("earn_coins_links_save");

		public EarnCoinsController()
		{
			RunnerContext.MonoInstance.StartCoroutine(Scenario());
		}

		/// <summary>
		/// Box and Whisles clear the flag. In any other state it is set once the user was notified
		/// before or no links remain. For example, state No with two unjumped links and no earlier
		/// notification gives false.
		/// </summary>
		private void UpdateCurrState(EarnCoinsVideoState state)
		{
			// on these states user must not be notified
			switch (state)
			{
				case EarnCoinsVideoState.Box:
				case EarnCoinsVideoState.Whisles:
					IsUserNotified = false;
					break;
				default:
					IsUserNotified = _isFirstTimeNotified || AvailableLinks.Count == 0;
					break;
			}
		}

		/// <summary>
		/// The injected dependencies that Scenario waits on. Injection fills them only after the
		/// constructor has already started the coroutine.
		/// </summary>
		private IEnumerable<object> InitObjects
		{
			get
			{
				yield return Ad;
				yield return Shop;
				yield return Stats;
				yield return Inventory;
				yield return GiftGenerator;
				yield return GameState;
				yield return ViewManager;
				yield return BagOpeningController;
				yield return RunnerConfig;
				yield return SaveGame;
			}
		}

		private void UpdateAvailableLinks()
		{
			AvailableLinks = _linksCfg.Where(l => !Save.Contains(l.id)).Select(l => l.shopLotId).ToList().AsReadOnly();
		}

		private IEnumerator Scenario()
		{
			UpdateCurrState(CurrState);
			while (InitObjects.Any(o => o == null))
			{
				yield return null;
			}

			while (!RunnerConfig.IsInited)
			{
				yield return null;
			}

			EarnCoinsLinksConfigTable linksConfig = RunnerConfig.GetTable<EarnCoinsLinksConfigTable>();
			_linksCfg.AddRange(linksConfig.Recources);

			UpdateAvailableLinks();
			UpdateCurrState(CurrState);

			// The ad's current state is applied before subscribing, so CurrState is correct even
			// if no change event follows.
			SetCurrState(Ad.GetEarnCoinsAdState());
			Ad.EarnCoinsStateChanged += SetCurrState;
		}

		private void SetCurrState(TAdState state)
		{
			switch (state)
			{
				// A paid-out video leaves CurrState unchanged. On the game-over screen it doubles
				// coins. Elsewhere, the first video since today's midnight grants the daily award
				// and the DailyVideo pack, and later videos grant the SponsoredVideo pack.
				case TAdState.adRewardReceived:
					IEnumerable<ShopLot> shopLots = new ShopLot[0];

					if (ViewManager.CurrentView is GameOverView)
					{
						AwardDoubleCoinsSignal.Dispatch();
						Stats.OnVideoReward("DoubleCoins");
					}
					else
					{
						// For example, with the last daily video at 23:00 yesterday and the time
						// now 08:00, that is before today's midnight, so this video counts as the
						// daily one.
						if (LastDailyVideoTime < new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day))
						{
							_lastDailyVideoTime.Value = DateTime.Now;
							PlayerPrefs.Save();
							GetEarnCoinsAwardSignal.Dispatch();
							shopLots = Shop.GetPackLots("DailyVideo");
							Stats.OnVideoReward("Dailykeys");
						}
						else
						{
							shopLots = Shop.GetPackLots("SponsoredVideo");
							Stats.OnVideoReward("Minibox");
						}
					}

					foreach (ShopLot shopLot in shopLots)
					{
						switch (shopLot.ObjId)
						{
							case "Money":
								Inventory.Coins += shopLot.Amount;
								break;
							case "Headstart":
								Inventory.Superballs += shopLot.Amount;
								break;
							case "Shields":
								Inventory.Shields += shopLot.Amount;
								break;
							case "Scorebonus":
								Inventory.ScoreBoosts += shopLot.Amount;
								break;
							case "Toot":
								Inventory.Whistles += shopLot.Amount;
								break;
							case "SuperKick":
								Inventory.Superballs += shopLot.Amount;
								break;
							case "B_AdBag":
								var gift = GiftGenerator.NextGift("B_AdBag");
								GameState.AddBagGift(gift);
								// The current view is pushed onto history so the callback can
								// return to it, or switch to ShopView, once the bag is opened.
								ViewManager.AddCurrentViewToHistory();
								BagOpeningController.StartOpening(() =>
									{
										      ViewManager.GoBackOrSwitchTo<ShopView>(true);
									}, false);
								break;
						}
					}
					break;

				case TAdState.adNone:
				case TAdState.adNoRewarded:
				case TAdState.adShowing:
					CurrState = EarnCoinsVideoState.No;
					break;
				case TAdState.adCashing:
					CurrState = EarnCoinsVideoState.Caching;
					break;
				case TAdState.adDisabled:
					CurrState = EarnCoinsVideoState.Unavailable;
					break;
				// A ready video is shown as Whisles while today's daily reward is still unclaimed,
				// and as Box otherwise.
				case TAdState.adReadyToShow:
					if (LastDailyVideoTime < new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day))
					{
						CurrState = EarnCoinsVideoState.Whisles;
					}
					else
					{
						CurrState = EarnCoinsVideoState.Box;
					}
					break;
				case TAdState.adCashingError:
					CurrState = EarnCoinsVideoState.Error;
					break;
				default:
					CurrState = EarnCoinsVideoState.Error;
					break;
			}
		}

		/// <summary>
		/// Two frames pass before the link opens. The appinvite scheme sends a Facebook app invite,
		/// and any other scheme goes to the platform URL handler. The loading modal from
		/// TryToJumpLink is hidden 0.3 s afterwards.
		/// </summary>
		private IEnumerator JumpToLinkAsync(string url)
		{
			yield return null;
			yield return null;

			var uri = new Uri(url);

			switch (uri.Scheme)
			{
				case "appinvite":
					Stats.OnUserPressedButton("RecruitMoreFriends", "EarnCoins");
					Facebook.SendAppInvite(null);
					break;
				default:
					Application.OpenURL(url);
					break;
			}
			yield return new WaitForSeconds(0.3f);

			          ViewManager.HideModal<LoadingPopupView>();
		}
	}
}
