/*
 * Prepares the Rio start segment. It uses the same dismount selection as the regular start
 * segment: the last place goes to a name-token character when possible, and the rest are drawn at
 * random without replacement, dressed in the uniform matching the player's. It has no sound or
 * full-screen tracking. It resets the player to the origin and passes the characters to the view
 * one frame later. Skipping the parkour moves the player to the origin and switches the camera to
 * run mode before the game starts. The object is destroyed when the run starts.
 */
using System.Linq;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Views;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using WELDAZO.Runner.Controllers;

namespace WELDAZO.Runner.Mediators
{
	internal class StartSegmentRioMediator : Mediator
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

		public override void OnRegister()
		{
			TapToRunSignal.AddListener(View.PlayStartScene);
			View.PlayerParkourStarted += OnParkourStarted;
			OnCreateCharacter();
			CreateCharacterSignal.AddListener(OnCreateCharacter);
			StartRunSignal.AddListener(OnStartRun);
		}

		private void OnParkourStarted(bool skipParkour)
		{
			if (skipParkour)
			{
				// When the parkour is skipped, the player and camera are placed in run state
				// before StartGameSignal is dispatched.
				FindObjectOfType<PlayerView>().transform.position = Vector3.zero;
				FindObjectOfType<GameCameraView>().SetUpdateModeRun();
			}
			StartGameSignal.Dispatch(skipParkour);
		}

		public override void OnRemove()
		{
			TapToRunSignal.RemoveListener(View.PlayStartScene);
			CreateCharacterSignal.RemoveListener(OnCreateCharacter);
			StartRunSignal.RemoveListener(OnStartRun);

			View.PlayerParkourStarted -= OnParkourStarted;
		}

		private void OnStartRun()
		{
			Destroy(gameObject);
		}

		private void OnCreateCharacter()
		{
			var ownFootbolerInfo = Characters.AvailableCharacters.First(c => Inventory.SelectedCharacter == c.Name);
			bool ownerFootballerHasMourinhoNameTocken = CheckNameForMourinhoTocken(ownFootbolerInfo.Name);

			var candidatesForDismount = new Character[View.DismountPlacesCount];

			var availableDisMountCandidats = Characters.AvailableCharacters.Where(c => !c.IsDeprecated && c.Name != ownFootbolerInfo.Name).ToList();

			// The same rule as the regular start segment: prefer a token-named character for the
			// last slot unless the player's own character already carries the token.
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

			// Each pick removes its character from the pool, so slots never repeat, and the pool
			// must be at least as large as the slot count.
			for (int i = 0; i < candidatesForDismount.Length - 1; i++)
				candidatesForDismount[i] = PeekRandom(availableDisMountCandidats);

			var uniformForDismountIndex = ownFootbolerInfo.Uniforms.ToList().IndexOf(Inventory.SelectedUniform);

			// Candidates are chosen eagerly above, but this query is lazy, so GetCharacter runs
			// only when DelayedInit calls ToArray a frame later.
			var dismountCharacterObjects = candidatesForDismount
				.Select(character => new { character, indexClamped = Mathf.Min(uniformForDismountIndex, character.Uniforms.Length - 1) })
				.Select(a => new { a.character, index = (a.character.Uniforms[a.indexClamped].IsEmpty() ? 0 : a.indexClamped) })
				.Select(a => Characters.GetCharacter(a.character.Name, a.character.Uniforms[a.index], false));

			// The player is reset to the origin before the deferred Init reads the PlayerView.
			FindObjectOfType<PlayerView>().transform.position = Vector3.zero;
			// The coroutine runs on this MonoBehaviour, so Unity stops it if the game object is
			// destroyed first.
			StartCoroutine(DelayedInit(dismountCharacterObjects));

		}

		private IEnumerator DelayedInit(IEnumerable<GameObject> dismountCharacterObjects)
		{
			// Waits one frame so Init runs after the position reset.
			yield return null;
			View.Init(GameState.TutorialFinished, System.Convert.ToUInt32(Inventory.Score), FindObjectOfType<PlayerView>(), dismountCharacterObjects.ToArray(), Sound);
		}

		private bool CheckNameForMourinhoTocken(string name)
		{
			// A substring match on the lowered name, so any casing of the token counts.
			return name.ToLower().Contains(_mourinhoNameTocken);
		}

		private T PeekRandom<T>(List<T> source)
		{
			// The item at a random index is removed from the list, so each pick is unique.
			var index = Random.Range(0, source.Count);
			var result = source[index];
			source.RemoveAt(index);
			return result;
		}
	}
}
