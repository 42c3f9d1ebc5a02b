/*
 * Fails a task with "Timeout" if it is still unfinished 7 real-time seconds after the application
 * resumes. No countdown runs until the first resume, and each new resume restarts it.
 */
using System.Collections;
using UnityEngine;

namespace RalneVan.Facebook.Impl
{
    public class TaskWithTimeoutOnResume : BasicTask
    {
        private const float Timeout = 7;

        Coroutine _timeoutRoutine;

        /// <summary>
        /// Subscribes to resume before the base start runs. The finish handler unsubscribes and
        /// stops the countdown, so a finished task does not react to later resumes.
        /// </summary>
        protected override void StartTask()
        {
            MessageQueue.Instance.EventResume += OnApplicationResume;
            NotifyWhenFinished(t =>
            {
                MessageQueue.Instance.EventResume -= OnApplicationResume;
                StopTimeoutRoutine();
            });
            base.StartTask();
        }

        private void OnApplicationResume()
        {
            // Stopping first makes sure only one countdown runs at a time.
            StopTimeoutRoutine();
            _timeoutRoutine = MessageQueue.Instance.StartCoroutine(TimeoutRoutine());
        }

        private void StopTimeoutRoutine()
        {
            if( _timeoutRoutine != null )
                MessageQueue.Instance.StopCoroutine( _timeoutRoutine );
            _timeoutRoutine = null;
        }

        private IEnumerator TimeoutRoutine()
        {
            // realtimeSinceStartup ignores Time.timeScale. A resume at 100 s therefore fails the
            // task at the first frame at or after 107 s, unless it finished before that.
            float tillTime = UnityEngine.Time.realtimeSinceStartup + Timeout;
            while( UnityEngine.Time.realtimeSinceStartup < tillTime )
                yield return null;

            _timeoutRoutine = null;
            if (!Finished)
                Finish( false, "Timeout");
        }
    }
}
