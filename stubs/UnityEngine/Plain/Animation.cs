// Part of the Unity engine stand-in: legacy animation (Animation, clips), curves and particles. Plain: there are no
// clips here, so a played animation is complete at once (Animation and ParticleSystem not playing). AnimationCurve
// evaluates its keys. The Animator is in Services/Animator.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get { return 0f; } }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) { }
    }

    public sealed class AnimationState
    {
        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public float length { get { return 0f; } }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return false; } }

        public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState { name = newName, clip = clip });
        }

        public int GetClipCount() { return m_States.Count; }

        public bool Play() { return false; }
        public bool Play(string animation) { return false; }
        public bool Play(PlayMode mode) { return false; }
        public bool Play(string animation, PlayMode mode) { return false; }
        public void CrossFade(string animation) { }
        public void CrossFade(string animation, float fadeLength) { }
        public bool IsPlaying(string name) { return false; }
        public void Stop() { }
        public void Stop(string name) { }
        public void Sample() { }
        public void Rewind() { }

        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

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

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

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
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(m_Keys);
            list.Add(key);
            keys = list.ToArray();
            return Array.FindIndex(m_Keys, k => k.time == key.time);
        }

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

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1
    }

    public sealed class ParticleSystem : Component
    {
        public float startDelay { get; set; }
        public float duration { get { return 0f; } }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public float emissionRate { get; set; }
        public bool enableEmission { get; set; } = true;
        public float startLifetime { get; set; }
        public float startSpeed { get; set; }
        public float startSize { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float time { get; set; }
        public int particleCount { get { return 0; } }
        public int maxParticles { get; set; } = 1000;
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public bool isPlaying { get { return false; } }
        public bool isStopped { get { return true; } }
        public bool isPaused { get { return false; } }

        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Stop(bool withChildren) { }
        public void Pause() { }
        public void Pause(bool withChildren) { }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public bool IsAlive() { return false; }
        public bool IsAlive(bool withChildren) { return false; }
    }
}
