/*
 * Contract for low-level playback: a background track with its own volume and an ambient volume,
 * one-shot sounds grouped by tag with an optional completion callback, and named looped sources
 * that can fade in or out. Tags let a group be stopped or checked.
 */
using System;
using UnityEngine;

namespace WELDAZO.Runner.Sound
{
	public interface ISoundDispatcher
	{
		// Background
		float BackgorundVolume { get; set; }
		float AmbientVolume { get; set; }
		void PlaySoundWithTag(RunnerSoundID soundID, string soundTag = null, Action callback = null);

		void StartBackground(RunnerSoundID soundID);
		void StopBackground();

		void PlayLoopedSound(string sourceName, RunnerSoundID soundID, bool fadeIn = false, float volume = 1, float distance = 1, GameObject parent = null);
		void StopLoopedSound(string sourceName, bool fadeOut = false);

		void StopSoundByTag(string sourceTag, bool fade = false);

		void StopAllSounds();

		bool IsSoundPlaying(string sourceTag);
		void CollectGarbage();
	}
}
