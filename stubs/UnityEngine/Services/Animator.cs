// Part of the Unity engine stand-in (UnityEngine.Animator): parameters, layers and states run over time from the
// controller's data. A non-empty .controller file under Resources is JSON:
//   {"states": {"<state>": {"length": 1.5, "loop": false, "next": "<state entered when it ends, or null>",
//                           "events": [{"time": 1.4, "function": "OnParkourFinished"}]}},
//    "triggers": {"<trigger>": "<state>"}, "default": "<state>"}
// (times in seconds). Play enters a state at once; a set trigger that the data maps
// enters its state at the Animator's next update, as a transition would (all mapped triggers then set are used, the
// first in the file wins). Animators update each frame after Update and coroutines, before LateUpdate (by
// unscaled time in UnscaledTime mode, times speed), or through Update(dt); the default state is entered first. An
// event sends its function by SendMessage to the Animator's GameObject (no receiver required); a looping state
// sends its events each round. With no data (no controller, or a blank one), a played state is complete at once
// (normalizedTime 1).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        UnscaledTime = 2
    }

    public class RuntimeAnimatorController : Object
    {
        // The states read from the controller's file; null for a blank controller.
        internal AnimatorData m_Data;
    }

    internal sealed class AnimatorData
    {
        internal sealed class State
        {
            public float Length;
            public bool Loop;
            public int Next;
            public readonly List<KeyValuePair<float, string>> Events = new List<KeyValuePair<float, string>>();
        }

        internal readonly Dictionary<int, State> States = new Dictionary<int, State>();
        internal readonly List<KeyValuePair<int, int>> Triggers = new List<KeyValuePair<int, int>>();
        internal int Default;

        internal static RuntimeAnimatorController Read(byte[] bytes, string assetName)
        {
            var data = new AnimatorData();
            try
            {
                JObject json = JObject.Parse(new TextAsset(bytes).text);
                foreach (JProperty p in ((JObject)json["states"] ?? new JObject()).Properties())
                {
                    var state = new State { Length = (float?)p.Value["length"] ?? 0f, Loop = (bool?)p.Value["loop"] ?? false };
                    string next = (string)p.Value["next"];
                    if (!string.IsNullOrEmpty(next)) state.Next = Animator.StringToHash(next);
                    foreach (JToken e in (JArray)p.Value["events"] ?? new JArray())
                        state.Events.Add(new KeyValuePair<float, string>((float)e["time"], (string)e["function"]));
                    data.States[Animator.StringToHash(p.Name)] = state;
                }
                foreach (JProperty p in ((JObject)json["triggers"] ?? new JObject()).Properties())
                    data.Triggers.Add(new KeyValuePair<int, int>(Animator.StringToHash(p.Name), Animator.StringToHash((string)p.Value)));
                string first = (string)json["default"];
                if (!string.IsNullOrEmpty(first)) data.Default = Animator.StringToHash(first);
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: the animator controller " + assetName + " is not valid JSON data: " + e.Message);
                return null;
            }
            return new RuntimeAnimatorController { m_Data = data };
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_NormalizedTime;

        public int nameHash { get { return m_Hash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
    }

    public sealed class Animator : Behaviour
    {
        // Every Animator made, for the frame's update (destroyed ones are dropped there).
        private static readonly List<Animator> s_All = new List<Animator>();

        private sealed class Playing
        {
            public int Hash;
            public float Time;
            public float Done;
        }

        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, Playing> m_States = new Dictionary<int, Playing>();

        internal Animator() { s_All.Add(this); }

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
        public float speed { get; set; } = 1f;

        private AnimatorData Data { get { return runtimeAnimatorController != null ? runtimeAnimatorController.m_Data : null; } }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            AnimatorData data = Data;
            if (data != null && !data.States.ContainsKey(stateNameHash))
            {
                Debug.LogWarning("Animator.GotoState: State could not be found (" + name + ")");
                return;
            }
            Enter(layer < 0 ? 0 : layer, stateNameHash, float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        private void Enter(int layer, int hash, float normalizedTime)
        {
            AnimatorData.State state;
            AnimatorData data = Data;
            float t = data != null && data.States.TryGetValue(hash, out state) ? normalizedTime * state.Length : 0f;
            // Events from the entry time on are still to be sent (those at 0 too when entering at the start).
            m_States[layer] = new Playing { Hash = hash, Time = t, Done = t > 0f ? t : -1f };
        }

        // The layer's state; the base layer enters the default state first.
        private Playing Current(int layer)
        {
            Playing p;
            if (m_States.TryGetValue(layer, out p)) return p;
            AnimatorData data = Data;
            if (layer != 0 || data == null || !data.States.ContainsKey(data.Default)) return null;
            Enter(0, data.Default, 0f);
            return m_States[0];
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Playing p = Current(layerIndex);
            AnimatorData data = Data;
            AnimatorData.State state;
            if (p == null || data == null || !data.States.TryGetValue(p.Hash, out state))
                return new AnimatorStateInfo { m_Hash = p == null ? 0 : p.Hash, m_NormalizedTime = 1f };
            return new AnimatorStateInfo { m_Hash = p.Hash, m_NormalizedTime = state.Length > 0f ? p.Time / state.Length : 1f };
        }

        // Runs the states by deltaTime (times speed): triggers, events, and the state after a finished one.
        public void Update(float deltaTime)
        {
            AnimatorData data = Data;
            if (data == null) return;
            int target = 0;
            foreach (KeyValuePair<int, int> trigger in data.Triggers)
            {
                if (!Get<bool>(trigger.Key)) continue;
                m_Parameters[trigger.Key] = false;
                if (target == 0) target = trigger.Value;
            }
            if (target != 0) Play(target, 0, 0f);
            Current(0);
            foreach (int layer in new List<int>(m_States.Keys))
            {
                Playing p = m_States[layer];
                AnimatorData.State state;
                if (!data.States.TryGetValue(p.Hash, out state)) continue;
                p.Time += deltaTime * speed;
                SendEvents(state, p);
                if (!IsAlive || Data != data) return;
                Playing now;
                if (m_States.TryGetValue(layer, out now) && now == p && !state.Loop && state.Next != 0 && p.Time >= state.Length
                    && data.States.ContainsKey(state.Next))
                    Enter(layer, state.Next, 0f);
            }
        }

        // The events between the last time sent and now, each round of a looping state.
        private void SendEvents(AnimatorData.State state, Playing p)
        {
            float from = p.Done, to = p.Time;
            p.Done = to;
            if (state.Events.Count == 0 || to <= from) return;
            bool rounds = state.Loop && state.Length > 0f;
            int first = rounds ? Math.Max(0, (int)Math.Floor(from / state.Length)) : 0;
            int last = rounds ? (int)Math.Floor(to / state.Length) : 0;
            for (int k = first; k <= last; k++)
                foreach (KeyValuePair<float, string> e in state.Events)
                {
                    float at = k * state.Length + e.Key;
                    if (at > from && at <= to && IsAlive && m_GameObject.ActiveInScene)
                        m_GameObject.SendMessage(e.Value, SendMessageOptions.DontRequireReceiver);
                }
        }

        // The frame's update of every enabled Animator in the scene that has data.
        internal static void UpdateAll()
        {
            s_All.RemoveAll(a => !a.IsAlive);
            foreach (Animator a in s_All.ToArray())
                if (a.IsAlive && a.m_Enabled && a.m_GameObject.ActiveInScene && a.Data != null)
                    a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        internal static void ResetAll() { s_All.Clear(); }

        private T Get<T>(int id)
        {
            object v;
            return m_Parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Parameters[id] = true; }
        public void ResetTrigger(int id) { m_Parameters[id] = false; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Parameters[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Parameters[id] = value; }

        public void SetLayerWeight(int layerIndex, float weight) { }
    }
}
