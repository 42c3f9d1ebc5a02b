using System.Collections;
using UnityEngine;

namespace WELDAZO.Generic.Routines
{
    /// <summary>
    /// Waits as iterators, so they can be yielded both in a Routine and in a Unity coroutine.
    /// Each condition is checked first without yielding: a wait that is already over costs no
    /// frame.
    /// </summary>
    public static class Wait
    {
        public static IEnumerator While(Predicate condition)
        {
            while (condition())
            {
                yield return null;
            }
        }

        public static IEnumerator Until(Predicate condition)
        {
            while (!condition())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Game time, as WaitForSeconds: a paused game (timeScale 0) does not get nearer the end.
        /// </summary>
        public static IEnumerator Seconds(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end)
            {
                yield return null;
            }
        }
    }
}
