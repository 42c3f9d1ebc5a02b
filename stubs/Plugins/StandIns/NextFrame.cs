// Not a library: the frame hook the service stand-ins in stubs/Plugins (Facebook, Chartboost, Fuse)
// share, to answer on the next frame as the real SDKs answer later from their native side. It runs the
// actions from a coroutine on a hidden object that lives across scenes.
using System;
using System.Collections;
using UnityEngine;

namespace StandIns
{
    internal class NextFrame : MonoBehaviour
    {
        private static NextFrame _runner;

        public static void Run(Action action)
        {
            if (_runner == null)
            {
                var host = new GameObject("PluginStandIns");
                DontDestroyOnLoad(host);
                _runner = host.AddComponent<NextFrame>();
            }
            _runner.StartCoroutine(After(action));
        }

        private static IEnumerator After(Action action)
        {
            yield return null;
            action();
        }
    }
}
