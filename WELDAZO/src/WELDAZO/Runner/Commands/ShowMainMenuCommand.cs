/*
 * Runs the main menu entry sequence as a coroutine started on RunnerContext's MonoBehaviour. The
 * sequence is a restored-progress popup, then the new character screen, then one bag-gift opening
 * per newly earned contest medal, and finally the switch to the main menu. Each step is an
 * IEnumerator that polls UI or controller state once per frame. Scenario drains them strictly in
 * this order, so a step begins only after the previous one has finished.
 */
using System.Collections;
using System.Collections.Generic;
using strange.extensions.command.impl;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.BagGift;

namespace WELDAZO.Runner.Commands
{
	public class ShowMainMenuCommand : Command
	{
		[Inject]
		public bool FirstTime { private get; set; }

        [Inject]
        public IBagGiftOpeningController BagGiftOpeningController { private get; set; }

		[Inject]
		public ContestMedalsRegistry MedalsRegistry { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }

		[Inject]
		public IGameState GameState { private get; set; }

		[Inject]
		public IRootUIViewManager UIManager { private get; set; }

		[Inject]
		public ShowNewCharacterController ShowNewCharacterController { private get; set; }

		[Inject]
		public IRootUIViewManager ViewManager { private get; set; }

		[Inject]
		public ProgressRestoredSignal ProgressRestoredSignal { private get; set; }

		public override void Execute()
		{
			RunnerContext.MonoInstance.StartCoroutine( Scenario() );
		}

		/// <summary>
		/// Each step is advanced by hand with MoveNext instead of being yielded directly. Each
		/// inner iteration therefore takes one frame, and the inner yielded values are discarded.
		/// </summary>
		private IEnumerator Scenario()
		{
			IEnumerator itr = ShowProgressRestored();
			while( itr.MoveNext() ) yield return null;

			itr = ShowNewCharacter();
			while( itr.MoveNext() ) yield return null;

			itr = ShowNewMedals();
			while( itr.MoveNext() ) yield return null;

			UIManager.SwitchTo<MainMenuView>( false );
		}

		/// <summary>
		/// Acts only on the first showing. It waits for the restore popup to open and then to
		/// close. Afterwards, every dispatch of ProgressRestoredSignal shows that popup again.
		/// </summary>
		private IEnumerator ShowProgressRestored()
		{
			if( FirstTime )
			{
				if( GameState.ProgressRestored )
				{
					var popup = ViewManager.ShowPopup<RestoreView>();
					while( !popup.IsShowing ) yield return null;
					while( popup.IsShowing ) yield return null;
				}

				ProgressRestoredSignal.AddListener( () => ViewManager.ShowPopup<RestoreView>() );
			}
		}

		private IEnumerator ShowNewCharacter()
		{
			ShowNewCharacterController.Activate();
			while( ShowNewCharacterController.IsViewActive ) yield return null;
		}

		private IEnumerator ShowNewMedals()
		{
			string name;
			// Pulls medal names until the controller returns null. Names the registry does not
			// know are skipped without opening anything.
			while( ( name=ContestController.FetchNewMedal() ) != null )
			{
				ContestLeagueMedalInfo medal = MedalsRegistry.GetMedal(name);

				if( medal != null )
				{
                    BagGift medalGift = new BagGift();
					medalGift.Count = 1;
					medalGift.Name = medal.Prefab;
				    medalGift.Gift = BagGiftType.Medal;
                    // The chained assignment gives BagName and Prefab the same animation prefab
                    // name.
                    medalGift.BagName  = medalGift.Prefab = "MedalsSlotAnim_235";
					medalGift.TitleStrid = medal.TitleStrid;
					medalGift.CountColor =
					medalGift.NameColor = medal.TitleColor;
					GameState.AddBagGift(medalGift);

					bool isOpened = false;
					// Waits for the opening callback before saving, so each medal is saved only
					// after its gift has been opened.
					BagGiftOpeningController.StartOpening(() => isOpened=true, false);

					while( !isOpened ) yield return null;

					ContestController.Save();
				}
			}
		}
	}
}
