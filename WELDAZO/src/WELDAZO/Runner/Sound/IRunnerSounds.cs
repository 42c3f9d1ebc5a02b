/*
 * Contract for the game's sound cues, one method per gameplay or menu event, plus a mute flag
 * whose changes raise MuteChanged. Longer sounds such as the run, the traffic jam and the coin
 * counter come as start and stop pairs, and StopAllSounds silences every cue at once.
 */
using System;
using UnityEngine;

namespace WELDAZO.Runner.Sound
{
	public interface IRunnerSounds
	{
		event Action<SoundsBase, bool> MuteChanged;
		bool SoundMuted { get; set; }
		void Toot();
		void GetItem();
		void CoinCollect();
		void CoinCollectJump();
		void CoinCollectMagnet();
		void EndBoost();
		void MissionComplete();
		void Stumble();
		void Jump();
		void Swipe();
		void Landing(bool crash);
		void Slide();
		void StartRun(float delay = 0, MonoBehaviour coroutineCarrier = null);
		void StopRun();

		void StartTraficJam();

		void StopTraficJam();
		void ButtonClick();
		void OpenBag();
		void TotalScoreCoinsCounter(bool start);
		void StopCoinsCounter();
		void CharacterChange();
		void ScooterChange();
		void BaseMelody();
		void Crash(bool forward = false);

		void StopAllSounds();

		void PlayCoinsCounterLoopOnce();

		void PlayCoinsCounterEnd();

		void SwitchScooter(bool enable);
	}
}
