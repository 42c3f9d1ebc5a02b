/*
 * Pairs a sound ID with an AudioClip for serialized setup, and defines a trigger component that
 * plays or swaps sounds when another collider enters it. The SoundDispatcher is looked up once in
 * Awake, and every trigger event goes through it.
 */
using System;
using UnityEngine;

namespace WELDAZO.Runner.Sound
{
    [Serializable]
    public class SoundEntry
    {
        public RunnerSoundID ID;
        public AudioClip Clip;
    }

    [RequireComponent(typeof (Collider))]
    public class SoundTrigger : MonoBehaviour
    {
        [SerializeField]
        private RunnerSoundID _sound;
        [SerializeField]
        private RunnerSoundID _soundToStop;

        [SerializeField]
        private bool _playOnce = true;

        [SerializeField]
        private float _playOnceProbability = 1f;

        [SerializeField]
        private float _sphereColliderReadius = 0.5f;

        private SoundDispatcher _sd;

        public void Awake()
        {
            // This finds the first SoundDispatcher in the scene; if there is none, _sd stays null.
            _sd = FindObjectOfType<SoundDispatcher>();

            SphereCollider collider;
            // The configured radius is applied only when the required Collider is a
            // SphereCollider.
            if ((collider = GetComponent<Collider>() as SphereCollider) != null)
            {
                collider.radius = _sphereColliderReadius;
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            // The float Random.Range includes both ends, so a probability of 1 always plays and 0
            // plays only on an exact 0 roll. A failed roll plays nothing, because the else branch
            // requires !_playOnce.
            if (_playOnce && UnityEngine.Random.Range(0f, 1f) <= _playOnceProbability)
            {
                _sd.PlaySoundWithTag(_sound);
            }
            else if(!_playOnce)
            {
                // In looped mode, _sound starts as an ambient loop keyed by its enum name, and the
                // loop named by _soundToStop is stopped.
                _sd.PlayLoopedSound(_sound.ToString(), _sound, true, _sd.AmbientVolume);
                _sd.StopLoopedSound(_soundToStop.ToString(), true);
            }
        }
    }
}
