/*
 * Plays game sounds from a list of entries keyed by RunnerSoundID through three channels: one-shot
 * sounds grouped under string tags, looped sounds held under names, and a single background source
 * with volume fades. Fades and delayed stops run as routines in two RoutinesSet collections that
 * Update advances each frame, so they progress only while the component is enabled and its object
 * is active. Each frame Update also moves finished one-shot sources into a cache. Later plays of
 * the same clip reuse them, and the whole cache is destroyed once per cleanup period. Stop
 * callbacks fire when a tagged sound is stopped by tag, found finished, or cleared by
 * StopAllSounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Generic.Routines;
using UnityEngine;

namespace WELDAZO.Runner.Sound
{
    public class SoundDispatcher : MonoBehaviour, ISoundDispatcher
    {
        /// <summary>
        /// Filled by Instance on first lookup; FindObjectOfType yields null while no
        /// SoundDispatcher exists in the scene.
        /// </summary>
        private static SoundDispatcher _instance;
        private AudioSource _ambientAudioSource;
        /// <summary>
        /// Time.time of the last cache purge; since it starts at zero, the first purge happens once
        /// game time reaches _cachedSourcesCleanupPeriod.
        /// </summary>
        private float _lastCleanupTime;

        [SerializeField]
        private List<SoundEntry> _sounds = new List<SoundEntry>();
        [SerializeField]
        private float _backgroundVolume = 0.3f;
        [SerializeField]
        private float _ambientVolume = 0.3f;
        [SerializeField]
        private float _fadeTime = 1.0f;

        /// <summary>
        /// Seconds of scaled game time between purges of _cachedSources; zero or less turns purging
        /// off.
        /// </summary>
        [SerializeField]
        private float _cachedSourcesCleanupPeriod = 30;

        //Tag => Source
        private readonly Dictionary<string, List<AudioSource>> _audioSources = new Dictionary<string, List<AudioSource>>();
        /// <summary>
        /// A name holds at most one looped source, since PlayLoopedSound ignores a name already
        /// present.
        /// </summary>
        private readonly Dictionary<string, AudioSource> _loopedSources = new Dictionary<string, AudioSource>();
        /// <summary>
        /// One callback per one-shot source, run once and removed when the source is stopped by
        /// tag, culled after finishing, or cleared by StopAllSounds.
        /// </summary>
        private readonly Dictionary<AudioSource, Action> _callbacks = new Dictionary<AudioSource, Action>();

        /// <summary>
        /// Finished one-shot sources still attached to this object, so PlaySoundWithTag can reuse
        /// one with a matching clip instead of adding a component.
        /// </summary>
        private readonly List<AudioSource> _cachedSources = new List<AudioSource>();
        private readonly RoutinesSet _routines = new RoutinesSet();
        /// <summary>
        /// Kept apart from _routines so clearing it cancels only the background fade and leaves
        /// stops and looped fades running.
        /// </summary>
        private readonly RoutinesSet _ambientRoutines = new RoutinesSet();
        /// <summary>
        /// Static scratch lists shared by every instance, filled and emptied within one
        /// CullStoppedAudioSources call so no lists are allocated each frame.
        /// </summary>
        private static readonly List<Action> _toCall = new List<Action>(32);
        private static readonly List<string> _emptyTags = new List<string>(32);

        private AudioSource AmbientAudioSource
        {
            get
            {
                // Created only in play mode; in the editor the field is returned as it is and may
                // be null. The new source loops and starts silent.
                if (_ambientAudioSource == null && Application.isPlaying)
                {
                    _ambientAudioSource = CreateAudioSource(gameObject, null, true, 0);
                }

                return _ambientAudioSource;
            }
        }

        public IEnumerable<SoundEntry> Entries
        {
            get { return _sounds; }
        }

        /// <summary>
        /// Target volume of background fade-ins; a change affects only fades started later.
        /// </summary>
        public float BackgorundVolume
        {
            get { return _backgroundVolume; }
            set { _backgroundVolume = value; }
        }

        public float AmbientVolume
        {
            get { return _ambientVolume; }
            set { _ambientVolume = value; }
        }

        /// <summary>
        /// A fade-out from any volume and a fade-in from zero both last this many seconds, because
        /// FadeToRoutine divides by it.
        /// </summary>
        public float FadeTime
        {
            get { return _fadeTime; }
            set { _fadeTime = value; }
        }

        public static SoundDispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<SoundDispatcher>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Only the first entry with a matching ID is played; with no match the call does nothing.
        /// </summary>
        public void PlaySoundWithTag(RunnerSoundID soundID, string sourceTag = null, Action callbackOnStop = null)
        {
            for (int i = 0, cnt = _sounds.Count; i < cnt; i++)
            {
                var entry = _sounds[i];
                if (entry.ID == soundID)
                {
                    AudioSource source;
                    var ind = -1;
                    // Linear search of the cache by clip; the found source is taken out so it
                    // cannot be handed out twice.
                    for (int j = 0, jend = _cachedSources.Count; j < jend; j++)
                    {
                        if (_cachedSources[j].clip == entry.Clip)
                        {
                            ind = j;
                            break;
                        }
                    }

                    if (ind >= 0)
                    {
                        source = _cachedSources[ind];
                        _cachedSources.RemoveAt(ind);
                    }
                    else
                    {
                        source = CreateAudioSource(gameObject, entry.Clip);
                    }

                    List<AudioSource> sources;
                    // A null or empty tag gets a fresh GUID key the caller never learns, so that
                    // sound ends only by finishing or through StopAllSounds.
                    if (string.IsNullOrEmpty(sourceTag))
                    {
                        _audioSources.Add(Guid.NewGuid().ToString(), sources = new List<AudioSource>(1));
                    }
                    else if (!_audioSources.TryGetValue(sourceTag, out sources))
                    {
                        _audioSources.Add(sourceTag, sources = new List<AudioSource>(1));
                    }

                    sources.Add(source);

                    if (callbackOnStop != null)
                    {
                        _callbacks.Add(source, callbackOnStop);
                    }

                    // Reset because a reused cached source keeps whatever volume it last had.
                    source.volume = 1;
                    source.Play();
                    break;
                }
            }
        }

        public void StopSoundByTag(string sourceTag, bool fade = false)
        {
            List<AudioSource> sources;
            if (_audioSources.TryGetValue(sourceTag, out sources))
            {
                for (int i = 0, cnt = sources.Count; i < cnt; i++)
                {
                    var s = sources[i];
                    Action callback;
                    // Callbacks run synchronously here, before any fade-out starts.
                    if (_callbacks.TryGetValue(s, out callback))
                    {
                        callback();
                        _callbacks.Remove(s);
                    }
                    // The stop routine is scheduled only while the object is active, since
                    // routines advance from Update.
                    if (gameObject.activeInHierarchy)
                    {
                        _routines.Add(Routine.Run(StopAudioSource(s, fade)));
                    }
                }

                // The tag is dropped at once, so IsSoundPlaying turns false even while a fade-out
                // is still running.
                _audioSources.Remove(sourceTag);
            }
        }

        public bool IsSoundPlaying(string sourceTag)
        {
            // True while the tag has an entry. The entry is removed by StopSoundByTag, or by
            // culling once all its sources finish.
            var sources = _audioSources.ContainsKey(sourceTag);
            return sources;
        }

        public void PlayLoopedSound(string sourceName, RunnerSoundID soundID, bool fadeIn = false, float volume = 1.0f, float distance = 1.0f,
            GameObject parent = null)
        {
            // A name already in use returns early, so a second call neither restarts the sound nor
            // changes its volume.
            if (_loopedSources.ContainsKey(sourceName))
            {
                return;
            }

            _sounds.FirstOrDefault(entry => entry.ID == soundID).Do(entry =>
                                                                    {
                                                                        var source = CreateAudioSource(
                                                                            parent ?? gameObject,
                                                                            entry.Clip,
                                                                            true);
                                                                        // Sets maxDistance for the linear rolloff chosen in
                                                                        // CreateAudioSource.
                                                                        source.maxDistance = distance;
                                                                        _loopedSources.Add(sourceName, source);
                                                                        if (fadeIn)
                                                                        {
                                                                            // Starts silent and rises to volume through
                                                                            // FadeToRoutine; the fade is scheduled only while
                                                                            // the object is active, otherwise the source stays
                                                                            // at zero.
                                                                            source.volume = 0;
                                                                            if (gameObject.activeInHierarchy)
                                                                            {
                                                                                _routines.Add(
                                                                                    Routine.Run(
                                                                                        FadeToRoutine(source, volume)));
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            source.volume = volume;
                                                                        }

                                                                        source.Play();
                                                                    });
        }

        public void StopLoopedSound(string sourceName, bool fadeOut = false)
        {
            AudioSource source;
            if (_loopedSources.TryGetValue(sourceName, out source))
            {
                // Routines advance only in Update, which does not run while the component is
                // disabled or inactive, so the source is destroyed at once instead.
                if (gameObject.activeInHierarchy && enabled)
                {
                    _routines.Add(Routine.Run(StopAudioSource(source, fadeOut)));
                }
                else
                {
                    Destroy(source);
                }

                _loopedSources.Remove(sourceName);
            }
        }

        public void StopAllSounds()
        {
            // Cached sources are not destroyed here and remain for reuse.
            _audioSources.ForEach(kvp => kvp.Value.ForEach(s => Destroy(s)));
            _loopedSources.ForEach(kvp => Destroy(kvp.Value));
            // Callbacks are copied before the dictionaries are cleared and called last, so a
            // callback that plays a new sound lands in the emptied state and is not wiped.
            var callbacks = _callbacks.Values.ToList();
            _audioSources.Clear();
            _loopedSources.Clear();
            _callbacks.Clear();
            // Stops the background at once with no fade, leaving its clip set.
            AmbientAudioSource.Stop();
            callbacks.ForEach(c => c());
        }

        public void StartBackground(RunnerSoundID soundID)
        {
            _sounds.FirstOrDefault(entry => entry.ID == soundID).Do(entry =>
                                                                    {
                                                                        if (entry.Clip != null)
                                                                        {
                                                                            // Same clip: resume if stopped, then fade up from
                                                                            // the current volume rather than restarting from
                                                                            // zero.
                                                                            if (AmbientAudioSource.clip == entry.Clip)
                                                                            {
                                                                                if (!AmbientAudioSource.isPlaying)
                                                                                {
                                                                                    AmbientAudioSource.Play();
                                                                                }
                                                                                _ambientRoutines.Clear();
                                                                                FadeAmbient(true);
                                                                                return;
                                                                            }

                                                                            // New clip: switch to it, start silent and fade in
                                                                            // to BackgorundVolume.
                                                                            AmbientAudioSource.clip = entry.Clip;
                                                                            AmbientAudioSource.loop = true;
                                                                            AmbientAudioSource.volume = 0;
                                                                            AmbientAudioSource.Play();
                                                                            _ambientRoutines.Clear();
                                                                            FadeAmbient(true);
                                                                        }
                                                                    });
        }

        public void StopBackground()
        {
            _ambientRoutines.Clear();
            // Only fades the volume to zero; the source keeps playing silently, so a later
            // StartBackground with the same clip fades it back without restarting the clip.
            FadeAmbient(false);
        }

        /// <summary>
        /// Replaces the entry list; sounds already playing are unaffected.
        /// </summary>
        public void UpdateEntries(IEnumerable<SoundEntry> entries)
        {
            _sounds.Clear();
            entries.ForEach(e => _sounds.Add(e));
        }

        /// <summary>
        /// Shrinks the capacity of each tag's list; no sources are touched.
        /// </summary>
        public void CollectGarbage()
        {
            var sources = _audioSources.Values;
            foreach (var s in sources)
            {
                s.TrimExcess();
            }
        }

        private void Update()
        {
            _routines.MoveNext();
            _ambientRoutines.MoveNext();
            // Purging runs before culling, so sources that finished this frame enter the cache
            // afterwards and survive until the next period.
            CleanupCachedSources();
            CullStoppedAudioSources();
        }

        private void CullStoppedAudioSources()
        {
            var sources = _audioSources.Values;
            foreach (var s in sources)
            {
                var last = s.Count;
                // Walks backwards, overwriting each finished source with the last live one, which
                // has already been checked. Example: [A, B, C] with A and C finished: i=2 makes
                // last 2, i=1 keeps B, i=0 copies B into slot 0 and makes last 1, leaving [B]
                // after the trim.
                for (int i = last - 1; i >= 0; i--)
                {
                    var source = s[i];
                    // Destroyed sources compare equal to null and are skipped, so they stay in the
                    // list.
                    if (source != null && !source.isPlaying)
                    {
                        Action a;
                        if (_callbacks.TryGetValue(source, out a))
                        {
                            _toCall.Add(a);
                            _callbacks.Remove(source);
                        }
                        _cachedSources.Add(source);
                        //replace with the last element
                        s[i] = s[(last--) - 1];
                    }
                }

                //trim the list, removing all empty elements
                if (last < s.Count)
                {
                    s.RemoveRange(last, s.Count - last);
                }
            }

            // Empty tags are gathered first because the dictionary cannot change while it is being
            // enumerated.
            foreach (var kvp in _audioSources)
            {
                if (kvp.Value.Count == 0)
                {
                    _emptyTags.Add(kvp.Key);
                }
            }

            foreach (var t in _emptyTags)
            {
                _audioSources.Remove(t);
            }

            _emptyTags.Clear();

            // Callbacks run after all bookkeeping, so one that plays or stops sounds does not
            // alter the collections mid-loop.
            foreach (var a in _toCall)
            {
                a();
            }

            _toCall.Clear();
        }

        private void CleanupCachedSources()
        {
            // Example: with a period of 30 and the last purge at 0, a Time.time of 29.9 returns
            // here and 30 purges.
            if (_cachedSourcesCleanupPeriod <= 0 || Time.time - _lastCleanupTime < _cachedSourcesCleanupPeriod)
            {
                return;
            }

            for (int i = 0, cnt = _cachedSources.Count; i < cnt; i++)
            {
                // DestroyImmediate removes the components now rather than at the end of the frame.
                DestroyImmediate(_cachedSources[i]);
            }

            _cachedSources.Clear();
            _lastCleanupTime = Time.time;
        }

        private void FadeAmbient(bool fadeIn)
        {
            // This drops an earlier ambient fade, so two fades never fight over the ambient
            // volume.
            _ambientRoutines.Clear();
            var targetVol = fadeIn ? _backgroundVolume : 0;

            if (gameObject.activeInHierarchy)
            {
                // Uses the field, not AmbientAudioSource, so a fade before any StartBackground
                // passes null and FadeToRoutine exits at once.
                _ambientRoutines.Add(Routine.Run(FadeToRoutine(_ambientAudioSource, targetVol)));
            }
        }

        private IEnumerator StopAudioSource(AudioSource audioSource, bool fade)
        {
            if (fade && gameObject.activeInHierarchy)
            {
                yield return FadeToRoutine(audioSource, 0);
            }

            // Also dropped from the cache so a destroyed source is not left there for reuse.
            _cachedSources.Remove(audioSource);
            Destroy(audioSource);
        }

        private IEnumerator FadeToRoutine(AudioSource audioSource, float vol)
        {
            if (!audioSource) {yield break;}

            // True only when the target is above the current volume; equal volumes take the
            // fade-out path and the loop exits at once.
            bool fadeIn = vol > audioSource.volume;
            // A fade-in moves at vol/_fadeTime per second whatever the start, a fade-out at (vol -
            // start)/_fadeTime. Example with FadeTime 1: fading in to 0.3 from 0.1 runs at 0.3 per
            // second and takes about 0.67 s; fading out from 0.3 runs at -0.3 per second and takes
            // 1 s.
            float volumeStep = (fadeIn ? vol : (vol - audioSource.volume)) / _fadeTime;

            // Real time is used, so fades still progress while Time.timeScale is zero.
            float startTime = Time.realtimeSinceStartup;
            if (!audioSource) {yield break;}

            // A fade-in exits only after crossing the target, a fade-out (the volume stops at
            // zero) once it reaches it; the last step can overshoot by one frame's change.
            while (fadeIn ? audioSource.volume <= vol : audioSource.volume > vol)
            {
                // Advances by the real time since the previous pass; the first pass adds almost
                // nothing because startTime was just set.
                audioSource.volume += volumeStep * (Time.realtimeSinceStartup - startTime);
                startTime = Time.realtimeSinceStartup;
                yield return null;
                // Ends quietly if the source was destroyed during the wait.
                if (!audioSource) yield break;
            }
        }

        /// <summary>
        /// Adds a new component on each call, so several sources can live on one object;
        /// ignoreListenerVolume keeps them independent of AudioListener.volume.
        /// </summary>
        private AudioSource CreateAudioSource(GameObject parent, AudioClip clip, bool loop = false, float volume = 1)
        {
            var audioSource = parent.AddComponent<AudioSource>();

            audioSource.clip = clip;
            audioSource.volume = volume;
            audioSource.loop = loop;
            audioSource.ignoreListenerVolume = true;
            audioSource.playOnAwake = false;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            return audioSource;
        }
    }
}
