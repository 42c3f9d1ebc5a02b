/*
 * Holds the injected dispatcher and a mute flag stored in PlayerPrefs; while muted,
 * SoundDispatcher returns a MutedSoundDispatcher instead, and MuteChanged reports each change.
 */
using System;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Sound
{
    public class SoundsBase
    {
        private ISoundDispatcher _soundDispatcher;
        private readonly MutedSoundDispatcher _mutedSoundDispatcher = new MutedSoundDispatcher();

        private const string SoundMutedKey = "SOUND_MUTED";
        public event Action<SoundsBase, bool> MuteChanged;

        [Inject]
        public ISoundDispatcher SoundDispatcher
        {
            // The flag is read from PlayerPrefs on every access, so the dispatcher should be
            // fetched each time rather than kept.
            get { return SoundMuted ? _mutedSoundDispatcher : _soundDispatcher; }
            set { _soundDispatcher = value; }
        }

        public bool SoundMuted
        {
            get { return PlayerPrefs.GetInt(SoundMutedKey, 0) == 1; }
            set
            {
                // In both orders listeners see the real dispatcher: on mute the flag still reads
                // unmuted, on unmute it is already cleared. Any set, even to the current value,
                // raises MuteChanged.
                if (value)
                {
                    //sound will be muted
                    //first emit, then pref set
                    MuteChanged.Dispatch(this, value);
                    PlayerPrefs.SetInt(SoundMutedKey, value ? 1 : 0);
                }
                else
                {
                    //sound will be unmuted
                    //first pref set, then emit
                    PlayerPrefs.SetInt(SoundMutedKey, value ? 1 : 0);
                    MuteChanged.Dispatch(this, value);
                }
            }
        }
    }
}
