/*
 * Prepares the start segment before a run. It fills the view's dismount places with other
 * characters, each dressed in a uniform matched to the player's selected one, and rebuilds them
 * whenever a character-creation signal fires. It keeps a count of full-screen views, modals plus
 * the current view, and the traffic sound plays only while that count is zero and sound is
 * unmuted. The game object is destroyed when the run starts. Removal unsubscribes everything and
 * stops the traffic sound.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using UnityEngine;
using WELDAZO.Runner.Utils;
using WELDAZO.Runner.Controllers;

namespace WELDAZO.Runner.Mediators
{
	internal class StartSegmentMediator : Mediator
	{
		private const string _mourinhoNameTocken = "mourinho";

		[Inject] public StartSegmentView View { private get; set; }
		[Inject] public StartGameSignal StartGameSignal { private get; set; }
		[Inject] public TapToRunSignal TapToRunSignal { private get; set; }
		[Inject] public CreateCharacterSignal CreateCharacterSignal { private get; set; }
		[Inject] public IGameState GameState { private get; set; }
		[Inject] public IInventory Inventory { private get; set; }
		[Inject] public IRunnerSounds Sound { private get; set; }
		[Inject] public IRootUIViewManager ViewManager { private get; set; }
		[Inject] public ContestController ContestController { private get; set; }
		[Inject] public ICharacters Characters { private get; set; }
		[Inject] public StartRunSignal StartRunSignal { private get; set; }
		[Inject] public BusMenNotVisibleSignal BusMenNotVisibleSignal { private get; set; }
		/// <summary>
		/// Byte counter of active full-screen views, kept in step only by balanced increments and
		/// decrements from the view-manager events.
		/// </summary>
		[SerializeField] private byte _fullScreenActiveViewCount;
		/// <summary>
		/// Each assignment re-evaluates the traffic sound, so any count change can start or stop
		/// it.
		/// </summary>
		private byte FullScreenActiveViewsCount
		{
			get { return _fullScreenActiveViewCount; }
			set
			{
				_fullScreenActiveViewCount = value;
				OnSoundMuteChanged(_fullScreenActiveViewCount);
			}
		}

		public override void OnRegister()
		{
			TapToRunSignal.AddListener(View.PlayStartScene);
			View.PlayerParkourStarted += OnParkourStarted;
			OnCreateCharacter();
			CreateCharacterSignal.AddListener(OnCreateCharacter);
			StartRunSignal.AddListener(OnStartRun);
			BusMenNotVisibleSignal.AddListener(OnBusMenNotVisible);

			// Initial count: full-screen modals plus the current view if it is full screen. For
			// example, two such modals and a full-screen current view give 3, which mutes the
			// traffic.
			int fullScreenViewsCount = ViewManager.ActiveModals.Count(v => v != null && v.IsFullScreen);

			if (ViewManager.CurrentView != null && ViewManager.CurrentView.IsFullScreen)
			{
				FullScreenActiveViewsCount = (byte)(fullScreenViewsCount + 1);
			}
			else
			{
				FullScreenActiveViewsCount = (byte)fullScreenViewsCount;
			}

			// Subscribed only after the initial count is set, so later events adjust an already
			// correct count.
			Sound.MuteChanged += OnSoundMuteChanged;
			ViewManager.CurViewChanged += OnViewManagerCurrViewChanged;
			ViewManager.ModalShowed += OnViewManagerModalShowed;
			ViewManager.ModalHidden += OnViewManagerModalHidden;
		}

		private void OnParkourStarted(bool skipParkour)
		{
			StartGameSignal.Dispatch(skipParkour);
		}

		public override void OnRemove()
		{
			TapToRunSignal.RemoveListener(View.PlayStartScene);
			CreateCharacterSignal.RemoveListener(OnCreateCharacter);
			StartRunSignal.RemoveListener(OnStartRun);
			BusMenNotVisibleSignal.RemoveListener(OnBusMenNotVisible);

			View.PlayerParkourStarted -= OnParkourStarted;
			Sound.MuteChanged -= OnSoundMuteChanged;
			ViewManager.CurViewChanged -= OnViewManagerCurrViewChanged;
			ViewManager.ModalShowed -= OnViewManagerModalShowed;
			ViewManager.ModalHidden -= OnViewManagerModalHidden;

			// Forcing mute stops the traffic sound when the mediator is removed.
			OnSoundMuteChanged(null, true);
		}

		private void OnBusMenNotVisible()
		{
			View.DisableBusMen();
		}

		private void OnStartRun()
		{
			Destroy(gameObject);
		}

		private void OnSoundMuteChanged(byte activeFullScreenViewCount)
		{
			// Muted if sound is off or any full-screen view is active. A count of 0 with sound on
			// starts the traffic; a count of 1 stops it.
			OnSoundMuteChanged(null, (Sound.SoundMuted || activeFullScreenViewCount > 0));
		}

		/// <summary>
		/// The source parameter is unused; this overload also serves as the Sound.MuteChanged
		/// handler.
		/// </summary>
		private void OnSoundMuteChanged(SoundsBase source, bool mute)
		{
			if (mute)
			{
				Sound.StopTraficJam();
			}
			else
			{
				Sound.StartTraficJam();
			}
		}

		private void OnViewManagerCurrViewChanged(IRootUIViewManager source, BaseUIView from)
		{
			// A view change decrements for the old view and increments for the new one, so going
			// from one full-screen view to another leaves the count unchanged.
			if (from != null && from.IsFullScreen)
				FullScreenActiveViewsCount--;
			if (source.CurrentView != null && source.CurrentView.IsFullScreen)
				FullScreenActiveViewsCount++;
		}

		private void OnViewManagerModalShowed(IRootUIViewManager source, BaseUIView view)
		{
			if (view != null && view.IsFullScreen)
				FullScreenActiveViewsCount++;
		}

		private void OnViewManagerModalHidden(IRootUIViewManager source, BaseUIView view)
		{
			if (view != null && view.IsFullScreen)
				FullScreenActiveViewsCount--;
		}

		private void OnCreateCharacter()
		{
			// LINQ First throws InvalidOperationException if the selected character is not among
			// AvailableCharacters.
			var ownFootbolerInfo = Characters.AvailableCharacters.First(c => Inventory.SelectedCharacter == c.Name);
			bool ownerFootballerHasMourinhoNameTocken = CheckNameForMourinhoTocken(ownFootbolerInfo.Name);
			// The last slot is filled first because it is reserved for a character whose name
			// carries the token.
			var candidatesForDismount = new Character[View.DismountPlacesCount];

			// The pool excludes deprecated characters and the player's own character, so no
			// dismount duplicates the player.
			var availableDisMountCandidats = Characters.AvailableCharacters.Where(c => !c.IsDeprecated && c.Name != ownFootbolerInfo.Name).ToList();

			// If the player's character already carries the token, the last slot gets a random
			// pick; otherwise a token-named character is preferred there and removed from the pool
			// so it cannot fill another slot.
			if (ownerFootballerHasMourinhoNameTocken)
				candidatesForDismount[candidatesForDismount.Length - 1] = PeekRandom(availableDisMountCandidats);
			else
			{
				var mourinhoInstant = availableDisMountCandidats.FirstOrDefault(c => CheckNameForMourinhoTocken(c.Name));
				if (mourinhoInstant != null)
				{
					candidatesForDismount[candidatesForDismount.Length - 1] = mourinhoInstant;
					availableDisMountCandidats.Remove(mourinhoInstant);
				}
				else
					candidatesForDismount[candidatesForDismount.Length - 1] = PeekRandom(availableDisMountCandidats);
			}

			// The remaining slots are drawn without replacement, so the pool must hold at least
			// DismountPlacesCount characters.
			for (int i = 0; i < candidatesForDismount.Length - 1; i++)
				candidatesForDismount[i] = PeekRandom(availableDisMountCandidats);

			// Position of the selected uniform within the player's own uniforms, reused as the
			// uniform index for every dismount character; IndexOf gives -1 if it is absent.
			var uniformForDismountIndex = ownFootbolerInfo.Uniforms.ToList().IndexOf(Inventory.SelectedUniform);

			// Example: with a player uniform index of 3 and a candidate with two uniforms, the
			// index clamps to 1, and if Uniforms[1] is empty it falls back to 0. The query runs
			// lazily, when ToArray is called.
			var dismountCharacterObjects = candidatesForDismount
				.Select(character => new { character, indexClamped = Mathf.Min(uniformForDismountIndex, character.Uniforms.Length - 1) })
				.Select(a => new { a.character, index = (a.character.Uniforms[a.indexClamped].IsEmpty() ? 0 : a.indexClamped) })
				.Select(a => Characters.GetCharacter(a.character.Name, a.character.Uniforms[a.index], false));

			View.Init(GameState.TutorialFinished, System.Convert.ToUInt32(Inventory.Score), FindObjectOfType<PlayerView>(), dismountCharacterObjects.ToArray(),
				Sound);
		}

		private bool CheckNameForMourinhoTocken(string name)
		{
			// The match is case-insensitive by lowering the name, and it finds the token anywhere
			// in the name.
			return name.ToLower().Contains(_mourinhoNameTocken);
		}

		/// <summary>
		/// Removes the picked item, so repeated calls sample without replacement; Unity's integer
		/// Random.Range excludes its upper bound.
		/// </summary>
		private T PeekRandom<T>(List<T> source)
		{
			var index = Random.Range(0, source.Count);
			var result = source[index];
			source.RemoveAt(index);
			return result;
		}
	}
}
