// Part of the Unity engine stand-in: the work scripts hand to the thread pool (the game writes its cloud save on a
// pool thread, which posts the upload back to the main thread's queue). A Unity frame takes real time (a 30th of a
// second on a phone), and such short work is done between two frames, so what it posts back is taken up on the next
// frame; the stand-in's frames take none, so it was taken up in a frame, or at a point of it, that the machine's load
// chose. Here the pool work queued from the main thread runs between two frames: the next frame starts once it has
// ended or waits for the main thread (a lock the main thread holds across frames), and a new player once the last
// one's work has ended, as a new process would start.
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Threading;

namespace UnityEngine
{
    internal sealed class PoolWork : EventListener
    {
        // Pool work blocked this long between two frames is waiting for the main thread.
        private const long BlockedMilliseconds = 500;

        private static readonly object s_Lock = new object();
        private static readonly object s_Main = new object();
        // Marks the main thread's execution context, which the work queued from it carries to its pool thread.
        private static readonly AsyncLocal<object> s_Flow = new AsyncLocal<object>(OnFlowChanged);
        // Work items queued from the main thread and not yet taken by a pool thread, by the pool's work id.
        private static readonly Dictionary<long, int> s_Queued = new Dictionary<long, int>();
        // Pool threads running a work item queued from the main thread.
        private static readonly List<Thread> s_Running = new List<Thread>();
        private static PoolWork s_Listener;
        private static bool s_Dequeues;
        // Open between two frames; the work taken by a pool thread in a frame waits for it.
        private static bool s_Open;
        private static int s_Waiting;

        // The calling thread is the main thread: the pool work it queues from now on runs between two frames.
        internal static void Watch()
        {
            if (s_Listener == null)
            {
                s_Listener = new PoolWork();
                // The pool logs its queue once a dispatch has seen the listener.
                while (!s_Dequeues)
                {
                    ThreadPool.QueueUserWorkItem(_ => { });
                    Thread.Sleep(1);
                }
            }
            if (s_Flow.Value != s_Main) s_Flow.Value = s_Main;
        }

        // Between two frames: runs the work queued from the main thread until it has ended or is blocked.
        internal static void Settle()
        {
            Watch();
            var blocked = Stopwatch.StartNew();
            lock (s_Lock)
            {
                s_Open = true;
                Monitor.PulseAll(s_Lock);
                while (true)
                {
                    bool busy = s_Queued.Count > 0 || s_Waiting > 0;
                    foreach (Thread thread in s_Running)
                        busy |= (thread.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0;
                    if (busy) blocked.Restart();
                    else if (s_Running.Count == 0 || blocked.ElapsedMilliseconds >= BlockedMilliseconds) break;
                    Monitor.Wait(s_Lock, 1);
                }
                s_Open = false;
            }
        }

        // A new player: the last one's work has ended; work still blocked on its main thread is its own.
        internal static void Reset()
        {
            Settle();
            lock (s_Lock) s_Running.Clear();
        }

        protected override void OnEventSourceCreated(EventSource source)
        {
            // The pool's queue events: ThreadPool (0x2) and ThreadTransfer (0x10) keywords.
            if (source.Name == "System.Diagnostics.Eventing.FrameworkEventSource")
                EnableEvents(source, EventLevel.Verbose, (EventKeywords)0x12);
        }

        protected override void OnEventWritten(EventWrittenEventArgs e)
        {
            if (e.EventName == "ThreadPoolEnqueueWork" && s_Flow.Value == s_Main)
            {
                long id = System.Convert.ToInt64(e.Payload[0]);
                lock (s_Lock)
                {
                    int count;
                    s_Queued.TryGetValue(id, out count);
                    s_Queued[id] = count + 1;
                }
            }
            else if (e.EventName == "ThreadPoolDequeueWork")
            {
                s_Dequeues = true;
                long id = System.Convert.ToInt64(e.Payload[0]);
                lock (s_Lock)
                {
                    int count;
                    if (!s_Queued.TryGetValue(id, out count)) return;
                    if (count > 1) s_Queued[id] = count - 1;
                    else s_Queued.Remove(id);
                    // Taken during a frame: the item runs once the frame has ended.
                    s_Waiting++;
                    while (!s_Open) Monitor.Wait(s_Lock);
                    s_Waiting--;
                    s_Running.Add(Thread.CurrentThread);
                }
            }
        }

        // A pool thread leaves the main thread's context when the work item queued from it has ended.
        private static void OnFlowChanged(AsyncLocalValueChangedArgs<object> change)
        {
            if (!change.ThreadContextChanged || change.PreviousValue != s_Main || change.CurrentValue == s_Main) return;
            lock (s_Lock)
            {
                if (s_Running.Remove(Thread.CurrentThread)) Monitor.PulseAll(s_Lock);
            }
        }
    }
}
