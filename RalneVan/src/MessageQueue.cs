using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan
{
    /// <summary>
    /// Lives on a hidden GameObject that survives scene loads; Unity calls Update,
    /// OnApplicationPause and OnDestroy on the main thread, so queued actions and events all run
    /// there.
    /// </summary>
    [HideInInspector]
    public class MessageQueue : MonoBehaviour
    {
        private static MessageQueue _instance;
        private static bool _applicationPaused;

        /// <summary>
        ///     Вызывается при сворачивании приложения
        /// </summary>
        private Action _eventPause;

        /// <summary>
        ///     Вызывается при разворачивании приложения
        /// </summary>
        private Action _eventResume;

        /// <summary>
        ///     Вызывается при разрушении MessageQueue
        /// </summary>
        private Action _eventDestroy;

        /// <summary>
        ///     Вызывается при каждом Update
        /// </summary>
        private Action _eventUpdate;

        /// <summary>
        /// Both queues are guarded by _locker so PostAction and ScheduleNextFrame can be called
        /// from any thread.
        /// </summary>
        private readonly Queue<Action> _actions = new Queue<Action>();
        private readonly Queue<Action> _nextFrame = new Queue<Action>();
        private readonly object _locker = new object();

        /// <summary>
        ///     Вызывается при сворачивании приложения
        /// </summary>
        public event Action EventPause
        {
            add { _eventPause += value; }
            remove { _eventPause -= value; }
        }

        /// <summary>
        ///     Вызывается при разворачивании приложения
        /// </summary>
        public event Action EventResume
        {
            add { _eventResume += value; }
            remove { _eventResume -= value; }
        }

        /// <summary>
        ///     Вызывается при разрушении MessageQueue
        /// </summary>
        public event Action EventDestroy
        {
            add { _eventDestroy += value; }
            remove { _eventDestroy -= value; }
        }

        /// <summary>
        ///     Вызывается при каждом Update
        /// </summary>
        public event Action EventUpdate
        {
            add { _eventUpdate += value; }
            remove { _eventUpdate -= value; }
        }

        /// <summary>
        ///     Возвращает инстанс текущего объекта
        /// </summary>
        public static MessageQueue Instance
        {
            get { return _instance; }
        }

        /// <summary>
        ///     Возвращает, стоит ли на паузе приложение
        /// </summary>
        public static bool ApplicationPaused
        {
            get { return _applicationPaused; }
        }

        /// <summary>
        ///     Добавляет действие в задачи
        /// </summary>
        /// <param name="action"></param>
        public void PostAction(Action action)
        {
            lock (_locker) { _actions.Enqueue(action); }
        }

        /// <summary>
        ///     Добавляет действие, которе будет выполнено в следующем кадре,
        ///     а не прямо сейчас. Это актуально, когда из выполняемого действия
        ///     вызывается ещё одно, которое не хотелось бы выполнить в этом же цикле
        /// </summary>
        /// <param name="action"></param>
        public void ScheduleNextFrame(Action action)
        {
            lock (_locker) { _nextFrame.Enqueue(action); }
        }

        [UsedImplicitly]
        private void Start()
        {
            Log.D("MessageQueue created");
            DontDestroyOnLoad(gameObject);
        }

        [UsedImplicitly]
        private void OnApplicationPause(bool pauseStatus)
        {
            _applicationPaused = pauseStatus;
            if (_applicationPaused)
            {
                // The delegate is copied first so a handler removed during the call cannot null
                // the field between the check and the invoke.
                Action eventPause = _eventPause;
                if (eventPause != null) { eventPause(); }
            }
            else
            {
                Action eventResume = _eventResume;
                if (eventResume != null) { eventResume(); }
            }
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            Action eventDestroy = _eventDestroy;
            if (eventDestroy != null) { eventDestroy(); }
        }

        [UsedImplicitly]
        private void Update()
        {
            // The lock is held only while dequeuing, never while an action runs, so an action may
            // post more actions without deadlock. Anything posted during the loop runs in this
            // same frame.
            while (true)
            {
                Action action;
                lock (_locker)
                {
                    if (_actions.Count == 0) { break; }
                    action = _actions.Dequeue();
                }
                // An exception here escapes Update and leaves the remaining actions for the next
                // frame.
                action();
            }
            lock (_locker)
            {
                // Next-frame actions are moved only after the loop ends, so they run at the start
                // of the next Update. Example: an action scheduled in frame 5 runs in frame 6, not
                // 5.
                while (_nextFrame.Count > 0) { _actions.Enqueue(_nextFrame.Dequeue()); }
            }
            // Update listeners fire after the queued actions of this frame.
            Action eventUpdate = _eventUpdate;
            if (eventUpdate != null) { eventUpdate(); }
        }

        /// <summary>
        /// Finds an existing object by name before creating one, so repeated calls reuse one queue
        /// instead of adding duplicates.
        /// </summary>
        public static void CreateMessageQueue()
        {
            if (Application.isPlaying)
            {
                const string messageQueueName = "net.ralnevan.MessageQueue";

                var queueObject = GameObject.Find(messageQueueName);
                if (!queueObject)
                {
                    queueObject = new GameObject(messageQueueName);
                    _instance = queueObject.AddComponent<MessageQueue>();
                }
                else { _instance = queueObject.GetComponent<MessageQueue>() ?? queueObject.AddComponent<MessageQueue>(); }
            }
            else { Log.E("CreateMessageQueue() called in editor mode!"); }
        }
    }
}
