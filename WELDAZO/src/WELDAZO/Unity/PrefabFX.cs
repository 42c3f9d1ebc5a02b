/*
 * Plays a composite visual effect by finding every ParticleSystem, Animation, Animator and
 * IControlableFX under the object, inactive ones included, caching them and starting, stopping or
 * fast-forwarding them together. Play fills the caches and starts the parts. Update then polls
 * each frame until no part reports running, returns the object to a pool if one was given, and
 * raises FinishedPlaying. In unscaled mode the particle systems are stopped right after starting
 * and stepped by hand with unscaled delta time, their start delay held in a per-system timer and
 * put back on Stop or on finish. The cached arrays are filled lazily and kept until a rescan.
 */
namespace WELDAZO.Unity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WELDAZO.Generic.Extensions;
    using UnityEngine;

    public class PrefabFX : MonoBehaviour
    {
        /// <summary>
        /// Animator state to start on every cached Animator; when empty, each Animator restarts the
        /// state it is currently in.
        /// </summary>
        [SerializeField]
        private string _animatorState;

        [SerializeField]
        private bool _autostart;

        /// <summary>
        /// Read only by Start, where it becomes the ignoreTimeScale argument when autostart plays
        /// the effect.
        /// </summary>
        [SerializeField]
        public bool UnscaledTime;

        /// <summary>
        /// Set by the rescan-capable Play overload; the speed-factor overload leaves the previous
        /// value in place.
        /// </summary>
        protected bool _ignoreTimeScale;

        protected bool _isPlaying;

        /// <summary>
        /// Wrappers that keep per-system timing state for unscaled stepping next to each
        /// ParticleSystem.
        /// </summary>
        private FXParticleSystem[] _cachedParticleSystems;

        private Animation[] _cachedAnimations;

        private Animator[] _cachedAnimators;

        private IControlableFX[] _cachedFXs;

        /// <summary>
        /// Hash of _animatorState, or 0 meaning no state was configured.
        /// </summary>
        private int _animatorStateId;

        /// <summary>
        /// Pool the object is returned to when playback finishes; cleared after a successful push.
        /// </summary>
        private WELDAZO.Unity.ObjectPool.IPoolManager _poolManager;

        public virtual event Action<PrefabFX> FinishedPlaying;

        public bool IsPlaying
        {
            get
            {
                return this._isPlaying;
            }
        }

        public void Play(WELDAZO.Unity.ObjectPool.IPoolManager poolManager = null, bool ignoreTimeScale = false)
        {
            this.Play(false, poolManager, ignoreTimeScale);
        }

        /// <summary>
        /// rescan drops the caches first, so children added since the last scan are found.
        /// </summary>
        public void Play(bool rescan, WELDAZO.Unity.ObjectPool.IPoolManager poolManager = null, bool ignoreTimeScale = false)
        {
            this.gameObject.SetActive(true);
            this._ignoreTimeScale = ignoreTimeScale;
            if (rescan)
            {
                this.ClearLists();
            }

            this.FillLists();
            this._animatorStateId = this._animatorState.IsNotEmpty() ? Animator.StringToHash(this._animatorState) : 0;
            for (var i = 0; i < this._cachedParticleSystems.Length; i++)
            {
                var particleSystem = this._cachedParticleSystems[i];
                // The engine's start delay is moved into StartDelay and zeroed, so Update counts
                // the delay in unscaled time instead of the engine counting it in scaled time.
                if (this._ignoreTimeScale)
                {
                    particleSystem.SimulatedTime = 0;
                    particleSystem.StartDelay = particleSystem.ParticleSystem.startDelay;
                    particleSystem.DelayedOnStart = false;
                    particleSystem.ParticleSystem.startDelay = 0;
                    // Starting and then stopping leaves the system stopped, so it doesn't advance
                    // with scaled time; from here on Update drives it through Simulate.
                    if (particleSystem.IsPlaying(true))
                    {
                        particleSystem.ParticleSystem.Play();
                        particleSystem.ParticleSystem.Stop();
                    }
                }
                else
                {
                    particleSystem.ParticleSystem.Play(true);
                }
            }

            for (var i = 0; i < this._cachedAnimations.Length; i++)
            {
                var animation = this._cachedAnimations[i];
                animation.Play();
            }

            for (var i = 0; i < this._cachedFXs.Length; i++)
            {
                var fx = this._cachedFXs[i];
                fx.Play();
            }

            for (var i = 0; i < this._cachedAnimators.Length; i++)
            {
                var anim = this._cachedAnimators[i];
                // With no configured state, the current state's hash is replayed from normalized
                // time 0 on layer 0, restarting whatever the Animator was running.
                var nameHash = anim.GetCurrentAnimatorStateInfo(0).nameHash;
                anim.enabled = true;
                anim.Play(this._animatorStateId != 0 ? this._animatorStateId : nameHash, 0, 0);
            }

            this._isPlaying = true;
            // Stored so that Update can push the object back once every part has finished.
            this._poolManager = poolManager;
        }
        
        /// <summary>
        /// Scales Animation and Animator speeds and starts them, leaving particle systems and
        /// IControlableFX untouched, without activating the object or rescanning. Speeds are
        /// multiplied, so two calls with 2 leave four times the original speed.
        /// </summary>
        public void Play(float speedFactor, WELDAZO.Unity.ObjectPool.IPoolManager poolManager = null)
        {
            this.FillLists();
            this._animatorStateId = this._animatorState.IsNotEmpty() ? Animator.StringToHash(this._animatorState) : 0;
            for (var i = 0; i < this._cachedAnimations.Length; i++)
            {
                var animation = this._cachedAnimations[i];
                foreach (AnimationState animationState in animation)
                {
                    animationState.speed *= speedFactor;
                }

                animation.Play();
            }

            for (var i = 0; i < this._cachedAnimators.Length; i++)
            {
                var anim = this._cachedAnimators[i];
                var nameHash = anim.GetCurrentAnimatorStateInfo(0).nameHash;
                anim.enabled = true;
                anim.speed *= speedFactor;
                anim.Play(this._animatorStateId != 0 ? this._animatorStateId : nameHash, 0, 0);
            }

            this._isPlaying = true;
            this._poolManager = poolManager;
        }

        /// <summary>
        /// Jumps to the end: each particle system is simulated with restart for its full duration,
        /// and each Animation state is moved to its length. Animators and IControlableFX are left
        /// as they are, and _isPlaying is not changed.
        /// </summary>
        public void SimulateFinalState(bool rescan)
        {
            this.gameObject.SetActive(true);
            if (rescan)
            {
                this.ClearLists();
            }

            this.FillLists();
            foreach (var particleSystem in this._cachedParticleSystems)
            {
                particleSystem.ParticleSystem.Simulate(particleSystem.ParticleSystem.duration, true, true);
            }

            foreach (var animation in this._cachedAnimations)
            {
                foreach (AnimationState animationState in animation)
                {
                    animationState.time = animationState.length;
                }
            }
        }

        /// <summary>
        /// Particles are restarted and run to the time, as animation states are set to the
        /// absolute time. Children are in the cached list, so each system simulates alone.
        /// </summary>
        public void Simulate(float time)
        {
            this.FillLists();
            foreach (var particleSystem in this._cachedParticleSystems)
            {
                particleSystem.ParticleSystem.Simulate(time, false, true);
            }

            foreach (var animation in this._cachedAnimations)
            {
                foreach (AnimationState animationState in animation)
                {
                    animationState.time = time;
                }
            }
        }

        public void Stop(bool clear = false)
        {
            // Does nothing unless a Play call is still running.
            if (this._isPlaying)
            {
                // Restores the start delays that unscaled mode moved aside before the systems are
                // stopped.
                this.StopUnscaledParticleSystems();
                for (var i = 0; i < this._cachedParticleSystems.Length; i++)
                {
                    var particleSystem = this._cachedParticleSystems[i];
                    particleSystem.ParticleSystem.Stop();
                    // A negative SimulatedTime makes Update skip manual stepping for this system.
                    particleSystem.SimulatedTime = -1;
                    if (clear)
                    {
                        particleSystem.ParticleSystem.Clear();
                    }
                }

                for (var i = 0; i < this._cachedAnimations.Length; i++)
                {
                    this._cachedAnimations[i].Stop();
                }

                for (var i = 0; i < this._cachedAnimators.Length; i++)
                {
                    this._cachedAnimators[i].enabled = false;
                }

                for (var i = 0; i < this._cachedFXs.Length; i++)
                {
                    this._cachedFXs[i].Stop(clear);
                }

                // Running Update here lets the finish check, pool push and FinishedPlaying happen
                // within this call when every part now reports idle, rather than on the next
                // frame.
                this.Update();
            }
        }

        private void ClearLists()
        {
            this._cachedParticleSystems = null;
            this._cachedAnimations = null;
            this._cachedFXs = null;
            this._cachedAnimators = null;
        }

        /// <summary>
        /// Each array is built only when null, from children including inactive ones; ClearLists
        /// forces a rebuild.
        /// </summary>
        private void FillLists()
        {
            if (this._cachedParticleSystems == null)
            {
                this._cachedParticleSystems = this.GetComponentsInChildren<ParticleSystem>(true).Select(x => new FXParticleSystem { ParticleSystem = x }).ToArray();
            }

            if (this._cachedAnimations == null)
            {
                this._cachedAnimations = this.GetComponentsInChildren<Animation>(true);
            }

            if (this._cachedFXs == null)
            {
                this._cachedFXs = this.GetComponentsInChildren(typeof(IControlableFX), true).Cast<IControlableFX>().ToArray();
            }

            if (this._cachedAnimators == null)
            {
                this._cachedAnimators = this.GetComponentsInChildren<Animator>(true);
            }
        }

        /// <summary>
        /// Puts each saved start delay back on its system and clears the saved copy.
        /// </summary>
        private void StopUnscaledParticleSystems()
        {
            if (this._ignoreTimeScale)
            {
                for (int i = 0, c = this._cachedParticleSystems.Length; i < c; i++)
                {
                    var particleSystem = this._cachedParticleSystems[i];
                    particleSystem.ParticleSystem.startDelay = particleSystem.StartDelay;
                    particleSystem.StartDelay = 0;
                    particleSystem.ParticleSystem.Play();
                    particleSystem.ParticleSystem.Stop();
                }
            }
        }

        private void Update()
        {
            if (this._isPlaying)
            {
                if (this._ignoreTimeScale)
                {
                    for (int i = 0, c = this._cachedParticleSystems.Length; i < c; i++)
                    {
                        var particleSystem = this._cachedParticleSystems[i];
                        // A negative SimulatedTime marks a stopped system.
                        if (particleSystem.SimulatedTime >= 0)
                        {
                            var spent = Time.unscaledDeltaTime;
                            particleSystem.SimulatedTime += spent;
                            // Example: StartDelay 0.5 with 0.2 s frames gives 0.2 and 0.4, both
                            // skipped; at 0.6 the delay is over, SimulatedTime becomes 0.2, the
                            // system restarts at time 0 and is then advanced by that frame's 0.2.
                            if (!particleSystem.DelayedOnStart)
                            {
                                var realSimulateTime = particleSystem.SimulatedTime - particleSystem.StartDelay;
                                if (realSimulateTime >= 0)
                                {
                                    particleSystem.DelayedOnStart = true;
                                    particleSystem.SimulatedTime = spent;
                                    particleSystem.ParticleSystem.Simulate(0, false, true);
                                }
                                else
                                {
                                    continue;
                                }
                            }

                            // Advances by this frame's unscaled time without restarting.
                            particleSystem.ParticleSystem.Simulate(spent, false, false);
                        }
                    }
                }

                // Finished when no Animation, particle system or IControlableFX reports playing
                // and every Animator is disabled or past the end of its layer 0 state; null
                // entries count as finished.
                if (this._cachedAnimations.All(ca => ca == null || !ca.isPlaying) && this._cachedParticleSystems.All(ps => ps == null || ps.ParticleSystem == null || !ps.IsPlaying(this._ignoreTimeScale)) && this._cachedFXs.All(f => f == null || !f.IsPlaying) && this._cachedAnimators.All(a => !a.enabled || a.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1))
                {
                    this._isPlaying = false;
                    this.StopUnscaledParticleSystems();
                    if (this._poolManager != null)
                    {
                        // The object is pushed only if this pool knows it; otherwise the pool
                        // reference is kept.
                        if (this._poolManager.IsObjectRegistered(this.gameObject))
                        {
                            this._poolManager.Push(this.gameObject, true, false);
                            this._poolManager = null;
                        }
                    }

                    this.FinishedPlaying.Dispatch(this);
                }
            }
        }

        private void Start()
        {
            if (this._autostart)
            {
                // No pool is passed, so an autostarted effect is never pushed to a pool on finish.
                this.Play(null, this.UnscaledTime);
            }
        }

        /// <summary>
        /// SimulatedTime is elapsed unscaled seconds, negative once stopped; StartDelay is the
        /// engine delay moved aside; DelayedOnStart records whether that delay has passed.
        /// </summary>
        private class FXParticleSystem
        {
            public ParticleSystem ParticleSystem;

            public float SimulatedTime;

            public float StartDelay;

            public bool DelayedOnStart;

            public bool IsPlaying(bool unscaledTime)
            {
                // Hardcore particles simulation check...
                if (unscaledTime)
                {
                    // In unscaled mode a system counts as playing while it loops after starting,
                    // while it waits out its start delay, while SimulatedTime is within its
                    // duration, or while particles are still alive.
                    return (this.ParticleSystem.loop && this.SimulatedTime > 0) || (!this.DelayedOnStart && this.SimulatedTime < this.StartDelay) || (this.ParticleSystem.duration >= this.SimulatedTime) || (this.ParticleSystem.IsAlive(false));
                }

                // In scaled mode the engine's own playing flag decides.
                return this.ParticleSystem.isPlaying;
            }
        }

        /// <summary>
        /// Lists the parts still running, using the cached arrays, so a Play or Simulate call must
        /// have filled them first. Animators are listed while their layer 0 normalized time is
        /// below 1; IControlableFX parts are not listed.
        /// </summary>
        public IEnumerable<Component> PlayingObjects
        {
            get
            {
                foreach (var anim in this._cachedAnimations.Where(ca => ca != null && ca.isPlaying))
                {
                    yield return anim;
                }

                foreach (var p in this._cachedParticleSystems.Where(ca => ca != null && ca.ParticleSystem != null && ca.IsPlaying(this._ignoreTimeScale)))
                {
                    yield return p.ParticleSystem;
                }

                foreach (
                    var anim in
                    this._cachedAnimators.Where(ca => ca != null && (ca.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)))
                {
                    yield return anim;
                }
            }
        }
    }
}
