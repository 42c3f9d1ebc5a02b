/*
 * Implements the sound dispatcher with no effect: every play, stop, fade and cleanup call returns
 * at once, the two volume properties only keep what is assigned, and no sound is ever reported as
 * playing.
 */
using System;
using UnityEngine;

namespace WELDAZO.Runner.Sound
{
	internal class MutedSoundDispatcher : ISoundDispatcher
	{
		public float BackgorundVolume
		{
			get;
			set;
		}

		public float AmbientVolume
		{
			get;
			set;
		}

		public void PlaySoundWithTag(RunnerSoundID soundID, string soundTag = null, Action callback = null)
		{
		}

		public void StartAmbient(RunnerSoundID soundID)
		{
		}

		public void StopAmbient()
		{
		}

		public void PlayLoopedSound(string sourceName, RunnerSoundID soundID, bool fadeIn = false)
		{
		}

		public void StartBackground(RunnerSoundID soundID)
		{
		}

		public void StopBackground()
		{
		}

		/// <summary>
		/// Overload adding volume, distance and parent options; like the shorter one, it does
		/// nothing.
		/// </summary>
		public void PlayLoopedSound(string sourceName, RunnerSoundID soundID, bool fadeIn = false, float volume = 1f, float distance = 1f, GameObject parent = null)
		{
		}

		public void StopLoopedSound(string sourceName, bool fadeOut = false)
		{
		}

		public void StopSoundByTag(string sourceTag)
		{
		}

		public void StopSoundByTag(string sourceTag, bool fade = false)
		{
		}

		public void StopAllSounds()
		{
		}

		/// <summary>
		/// Returns false for any tag, since nothing is ever played.
		/// </summary>
		public bool IsSoundPlaying(string sourceTag)
		{
			return false;
		}

		public void CollectGarbage()
		{
		}

		public void FadeAmbientTo(float vol)
		{
		}
	}
}
