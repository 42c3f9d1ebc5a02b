/*
 * Opens a Facebook mobile app invite for appLink, with a banner image whose URL ImageUrlResolver
 * finds from bannerId. The result goes through the inherited OnRequestComplete. A watchdog started
 * one frame later fails the task with "Timeout" if it is still unfinished after 15 seconds of
 * unpaused frame time.
 */
using Facebook.Unity;
using WELDAZO.Generic.Extensions;
using RalneVan.RemoteContent;
using System;

namespace RalneVan.Facebook.Impl
{
    public class AppInviteTask : FacebookRequestTask
    {
        private const float Timeout = 15;

        public AppInviteTask(string appLink, string bannerId)
        {
            Log.D( "AppInvite request. AppLink: {0} BannerId: {1}", appLink, bannerId );
            // A blank link is only logged. The Action still runs, and new Uri will then throw on
            // it.
            if( appLink.IsBlank() )
            {
                Log.E( "Facebook AppLink is empty" );
            }

            Action = () =>
                     {
                         // The watchdog starts before the banner lookup, so the timeout also
                         // covers the time spent resolving the URL.
                         MessageQueue.Instance.ScheduleNextFrame( () => Watchdog( Timeout ) );

                         // If the banner cannot be resolved, bannerUrl arrives as null and is
                         // still passed to AppInvite.
                         ImageUrlResolver.RequestUrl( bannerId, bannerUrl => FB.Mobile.AppInvite( new Uri( appLink ), bannerUrl, OnRequestComplete ) );
                     };
        }

        

        /// <summary>
        /// Reschedules itself every frame, each time capturing the reduced timeout. Frames while
        /// the application is paused do not count. At 60 fps it fires after about 900 unpaused
        /// frames. After Finished it stops rescheduling.
        /// </summary>
        private void Watchdog(float timeout)
        {
            if (!Finished)
            {
                if (timeout > 0)
                {
                    if (!MessageQueue.ApplicationPaused)
                    {
                        timeout -= UnityEngine.Time.deltaTime;
                    }
                    MessageQueue.Instance.ScheduleNextFrame(() => Watchdog(timeout));
                }
                else
                {
                    Finish( false, "Timeout");
                }
            }
        }
    }
}
