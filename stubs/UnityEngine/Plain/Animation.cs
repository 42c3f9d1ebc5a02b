// Part of the Unity engine stand-in: animation (Animator, Animation, clips, curves) and particles. Plain: there
// are no clips here, so a played state or animation is complete at once (Animator normalizedTime 1, Animation and
// ParticleSystem not playing). Animator parameters are kept; AnimationCurve evaluates its keys.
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

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_NormalizedTime;

        public int nameHash { get { return m_Hash; } }
        public int shortNameHash { get { return m_Hash; } }
        public int fullPathHash { get { return m_Hash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return 0f; } }
        public bool loop { get { return false; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
        public bool IsTag(string tag) { return false; }
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_States = new Dictionary<int, int>();

        // A stable hash of the name (FNV-1a), the same on every run.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    h ^= c;
                    h *= 16777619;
                }
                return (int)h;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized { get { return runtimeAnimatorController != null; } }
        public int layerCount { get { return 1; } }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { m_States[layer < 0 ? 0 : layer] = stateNameHash; }

        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer) { Play(stateNameHash, layer); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            m_States.TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo { m_Hash = hash, m_NormalizedTime = 1f };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }

        private T Get<T>(int id)
        {
            object v;
            return m_Parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Parameters[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Parameters[id] = false; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Parameters[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Parameters[id] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }

        public void SetLayerWeight(int layerIndex, float weight) { m_LayerWeights[layerIndex] = weight; }
        public float GetLayerWeight(int layerIndex)
        {
            float w;
            return m_LayerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f);
        }

        public void Update(float deltaTime) { }
        public void Rebind() { }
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
