/*
 * Forwards the Java SendMessageListener callbacks to a SendMessageTask. The success callback
 * carries no data, while the failure callback carries a message and a temporary-error flag.
 */
using System;
using UnityEngine;

namespace RalneVan.Android.Chats
{
    class SendMessageListenerProxy : RalneVanJavaProxy
    {
        private readonly SendMessageTask _task;

        public SendMessageListenerProxy(SendMessageTask task)
            : base("net.ralnevan.androidsdk.chats.SendMessageListener", true)
        {
            _task = task;
        }

        protected override Action GetCallback(string methodName, AndroidJavaObject[] javaArgs)
        {
            switch (methodName)
            {
                case "onTaskSucceeded":
                    return () => _task.OnTaskSucceeded();
                case "onTaskFailed":
                    // Both failure values are read now, while the Java arguments are at hand: the
                    // message from argument 0 by toString, and the flag from argument 1 by
                    // booleanValue on a boxed Boolean.
                    string message = javaArgs[0].Call<string>("toString");
                    bool temporary = javaArgs[1].Call<bool>("booleanValue");
                    return () => _task.OnTaskFailed(message, temporary);
                default:
                    return null;
            }
        }
    }
}
