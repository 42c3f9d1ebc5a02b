// Part of the Unity engine stand-in: coroutines (Coroutine, yield instructions, AsyncOperation) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;

        public bool isDone { get { return m_IsDone; } }
        /// <summary>
        /// Progress jumps from 0 to 1 only when the operation is done, whereas Unity's
        /// AsyncOperation reports the fraction reached along the way.
        /// </summary>
        public float progress { get { return m_IsDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Coroutine, Async }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal Func<bool> m_WaitDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Reset() { s_Running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_GameObject == null || !owner.IsAlive || !owner.m_GameObject.ActiveInScene)
            {
                string who = owner.m_GameObject == null ? owner.GetType().Name : owner.name;
                Debug.LogError("Coroutine couldn't be started because the the game object '" + who + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            s_Running.Add(co);
            Run(co);
            return co;
        }

        // Runs the coroutine until it waits or ends. A yielded IEnumerator runs nested in the same coroutine.
        private static void Run(Coroutine co)
        {
            co.m_Wait = Coroutine.Wait.None;
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
                var inner = y as Coroutine;
                if (inner != null)
                {
                    if (inner.m_Done) continue;
                    inner.m_Waiters.Add(co);
                    co.m_Wait = Coroutine.Wait.Coroutine;
                    return;
                }
                co.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds)
                {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_WaitUntil = Time.Exact - 1e-6 + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame) co.m_Wait = Coroutine.Wait.EndOfFrame;
                else if (y is AsyncOperation)
                {
                    var op = (AsyncOperation)y;
                    co.m_Wait = Coroutine.Wait.Async;
                    co.m_WaitDone = () => op.isDone;
                }
                else if (y is WWW)
                {
                    var www = (WWW)y;
                    co.m_Wait = Coroutine.Wait.Async;
                    co.m_WaitDone = () => www.isDone;
                }
                else co.m_Wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
                if (!w.m_Done) Run(w);
        }

        private static void Kill(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
        }

        // The resume pass after Update: next-frame waits, WaitForSeconds, async operations.
        internal static void ResumeAfterUpdate()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done || co.m_WaitFrame >= Time.frameCount) continue;
                bool ready;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.NextFrame: ready = true; break;
                    case Coroutine.Wait.Seconds: ready = Time.Exact >= co.m_WaitUntil; break;
                    case Coroutine.Wait.Async: ready = co.m_WaitDone(); break;
                    default: ready = false; break;
                }
                if (ready) Run(co);
            }
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (!co.m_Done && co.m_Wait == Coroutine.Wait.EndOfFrame) Run(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == owner && !routine.m_Done) Kill(routine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (co.m_Owner == owner && co.m_Routine == routine) Kill(co);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (co.m_Owner == owner && co.m_MethodName == methodName) Kill(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running.ToArray())
                if (co.m_Owner == owner) Kill(co);
        }
    }

    // Invoke / InvokeRepeating: method calls by name at a later (scaled) time.
    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Repeat;
            public int Frame;
            public bool Cancelled;
        }

        private static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Reset() { s_Entries.Clear(); }

        internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            s_Entries.Add(new Entry { Owner = owner, Method = methodName, Due = Time.Exact - 1e-6 + time, Repeat = repeatRate, Frame = Time.frameCount });
        }

        internal static void Cancel(MonoBehaviour owner, string methodName)
        {
            foreach (Entry e in s_Entries.ToArray())
                if (e.Owner == (object)owner && (methodName == null || e.Method == methodName))
                {
                    e.Cancelled = true;
                    s_Entries.Remove(e);
                }
        }

        internal static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (e.Cancelled || e.Frame >= Time.frameCount || Time.Exact < e.Due) continue;
                if (!e.Owner.IsAlive) { s_Entries.Remove(e); continue; }
                if (e.Repeat > 0f) { e.Due += e.Repeat; e.Frame = Time.frameCount; }
                else s_Entries.Remove(e);
                if (!Messages.Call(e.Owner, e.Method, null))
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }
    }
}
