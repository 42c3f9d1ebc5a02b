/*
 * Keeps an estimate of current UTC time based on a server ping instead of the device clock: the
 * last server time plus real seconds elapsed since then, advanced on every MessageQueue update.
 * After each request completes, a 60-second countdown schedules the next ping. Pausing stops the
 * countdown and saves the time to PlayerPrefs; resuming marks the clock unsynced, catches up
 * elapsed time and forces a new ping. On startup the saved time and device-clock offset seed the
 * estimate, so it does not go backwards before the first sync.
 */
using System;
using System.Globalization;
using RalneVan;
using RalneVan.Reachability;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Models
{
    public class RemoteDateTimeProvider : IDateTimeProvider
    {
        /// <summary>
        /// Seconds between the end of one ping and the start of the next, also used as the retry
        /// delay after a failed ping.
        /// </summary>
        private const float UpdatePeriod = 60.0f; // sec
        private const string TimeKey   = "a0f5e17f-0c54-41b9-ba9f-8994823a8bad";
        private const string OffsetKey = "763ddf5e-fe34-407d-b620-818293b6698b";

        private bool _initialized = false;
        private DateTime _serverTime;
        private float _sinceLastUpdate;
        /// <summary>
        /// Countdown to the next ping. A negative value disables polling, both while paused and
        /// while a request is in flight, until OnRequestComplete resets it.
        /// </summary>
        private float _tillNextUpdate;
        /// <summary>
        /// The value -1 marks that no update has run yet, so the first OnUpdate falls back to
        /// unscaledDeltaTime.
        /// </summary>
        private float _sinceStartup = -1;
        private ITask<IPingResponse> _task;

        public RemoteDateTimeProvider()
        {
            Initialize();
        }

        public bool IsSynced { get; private set; }

        /// <summary>
        /// Example: if the server reported 12:00:00 and 2.5 s have accumulated since, the result is
        /// 12:00:02.5. Before any sync, _serverTime comes from InitTime.
        /// </summary>
        public DateTime UtcNow { get { return _serverTime.AddSeconds(_sinceLastUpdate); } }

        /// <summary>
        /// Answers false at once when not initialized and true at once when already synced.
        /// Otherwise it waits for a ping, reusing one already in flight, and reports whether that
        /// ping succeeded.
        /// </summary>
        public void Sync(Action<bool> onComplete)
        {
            if (!_initialized) {
                onComplete.Dispatch(false);
                return;
            }

            if (IsSynced) {
                onComplete.Dispatch(true);
                return;
            }

            RequestDateTime().NotifyWhenFinished(t => onComplete.Dispatch(t.Success));
        }

        public void Initialize()
        {
            if (!_initialized) {
                MessageQueue.Instance.EventPause  += OnPause;
                MessageQueue.Instance.EventResume += OnResume;
                MessageQueue.Instance.EventUpdate += OnUpdate;

                IsSynced = false;
                _serverTime = InitTime();
                _sinceLastUpdate = 0.0f;
                _tillNextUpdate = 0.0f;

                _initialized = true;
            }
        }

        public void Deinitialize()
        {
            if (_initialized) {
                MessageQueue.Instance.EventPause  -= OnPause;
                MessageQueue.Instance.EventResume -= OnResume;
                MessageQueue.Instance.EventUpdate -= OnUpdate;

                _initialized = false;
            }
        }

        private void OnUpdate()
        {
            // Measures the real time since the previous call, unaffected by time scale.
            var delta = _sinceStartup != -1
                      ? Time.realtimeSinceStartup - _sinceStartup
                      : Time.unscaledDeltaTime;

            _sinceStartup = Time.realtimeSinceStartup;

            // The check before subtracting stops the countdown once it goes negative. Example: at
            // 0.01 with delta 0.02 it drops to -0.01, one ping starts, and no further ping starts
            // until completion sets it back to 60. Starting at 0, the first update pings
            // immediately.
            if (_tillNextUpdate >= 0 && (_tillNextUpdate -= delta) < 0) {
                RequestDateTime();
            }

            _sinceLastUpdate += delta;
        }

        private void OnPause()
        {
            _tillNextUpdate = -1;

            if (IsSynced) {
                SaveTime(UtcNow);
            }
        }

        /// <summary>
        /// OnUpdate runs first so the elapsed time is added to _sinceLastUpdate; it cannot ping
        /// because the countdown is -1, so the forced request is the only one.
        /// </summary>
        private void OnResume()
        {
            IsSynced = false;

            OnUpdate();
            RequestDateTime(true);
        }

        private ITask RequestDateTime(bool force = false)
        {
            // Force replaces a request still in flight; that older request still calls
            // OnRequestComplete when it finishes.
            if (force || _task == null || _task.Finished) {
                var requestStartTime = Time.realtimeSinceStartup;
                _task = SdkMain.Reachability.BratetorPing()
                    .NotifyWhenFinished(t => OnRequestComplete(t, requestStartTime));
            }

            return _task;
        }

        private void OnRequestComplete(ITask<IPingResponse> task, float requestStartTime)
        {
            if (task.Success) {
                _serverTime = task.Result.Time;
                // Take delays half on request processing and half on transport
                _sinceLastUpdate = 0.5f * (Time.realtimeSinceStartup - requestStartTime);
                _task = null;

                IsSynced = true;
                SaveTime(UtcNow);
            }

            // Set whether or not the ping succeeded, so a failed ping is retried after
            // UpdatePeriod.
            _tillNextUpdate = UpdatePeriod;
        }

        private static void SaveTime(DateTime time)
        {
            // Stores both the absolute time in the invariant "u" format and its offset in seconds
            // from the device clock; InitTime reads both back.
            var delta = time - DateTime.UtcNow;
            PlayerPrefs.SetString(TimeKey, time.ToUniversalTime().ToString("u"));
            PlayerPrefs.SetFloat( OffsetKey, (float)delta.TotalSeconds);
        }

        /// <summary>
        /// Applies the saved offset to the device clock, but never returns a time earlier than the
        /// last saved time. Example: saved 10:00, device clock plus offset 09:58 gives 10:00. With
        /// nothing saved, the offset is 0, parsing fails and the device clock is used unchanged.
        /// </summary>
        private static DateTime InitTime()
        {
            var timeOffsetSec = PlayerPrefs.GetFloat(OffsetKey, 0);
            var time = DateTime.UtcNow.AddSeconds(timeOffsetSec);

            var savedTimeStr = PlayerPrefs.GetString(TimeKey, string.Empty);
            DateTime savedTime;
            var wasRestored = DateTime.TryParseExact(savedTimeStr, "u", CultureInfo.InvariantCulture,
                                                     DateTimeStyles.AssumeUniversal, out savedTime);

            if (wasRestored) {
                savedTime = savedTime.ToUniversalTime();
                if (savedTime > time) {
                    time = savedTime;
                }
            }

            return time;
        }
    }
}
