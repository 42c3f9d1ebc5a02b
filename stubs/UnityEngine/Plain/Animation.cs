// Part of the Unity engine stand-in: legacy animation (Animation, clips), curves and particles. Plain: there are no
// clips here, so a played animation is complete at once (Animation and ParticleSystem not playing). AnimationCurve
// evaluates its keys. The Animator is in Services/Animator.cs.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string stringParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
    }

    public sealed class AnimationState
    {
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        /// <summary>
        /// Always 0 in this stub, where Unity gives the clip's length in seconds.
        /// </summary>
        public float length { get { return 0f; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        /// <summary>
        /// Always false here, where Unity reports whether any animation is playing.
        /// </summary>
        public bool isPlaying { get { return false; } }

        /// <summary>
        /// Plays nothing and returns false, where Unity returns whether the default clip could be
        /// played.
        /// </summary>
        public bool Play() { return false; }
        public void Stop() { }

        /// <summary>
        /// Enumerates no states, where Unity yields one AnimationState per clip.
        /// </summary>
        public IEnumerator GetEnumerator() { return new AnimationState[0].GetEnumerator(); }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    // Keys sorted by time; Evaluate is the cubic Hermite curve through them, clamped at the ends.
    [Serializable]
    public sealed class AnimationCurve
    {
        [SerializeField] internal Keyframe[] m_Keys;

        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_Keys.Length; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }

        public float Evaluate(float time)
        {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public float startDelay { get; set; }
        public float duration { get { return 0f; } }
        public bool loop { get; set; }
        public bool isPlaying { get { return false; } }

        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Clear() { }
        public bool IsAlive(bool withChildren) { return false; }
    }
}
