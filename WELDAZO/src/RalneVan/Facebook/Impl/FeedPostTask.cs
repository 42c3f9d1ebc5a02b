/*
 * Shares a link to a Facebook feed with FB.FeedShare. The timeout that starts when the app resumes
 * comes from TaskWithTimeoutOnResume. OnPostCallback fails on an error or on an explicit
 * "cancelled": true. Anything else succeeds, even a raw result that cannot be parsed. Every Finish
 * is delayed to the next frame.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalneVan.Facebook.Impl
{
    internal class FeedPostTask : TaskWithTimeoutOnResume
    {
        /// <summary>
        /// Shares without a target id by passing an empty toId to the full constructor.
        /// </summary>
        public FeedPostTask( string link, string linkName, string linkCaption, string pictureUrl )
            : this( string.Empty, link, linkName, linkCaption, pictureUrl )
        {
        }

        public FeedPostTask( string toId, string link, string linkName, string linkCaption, string pictureUrl )
        {
            Action = () =>
            {
                // new Uri throws on a relative or malformed string. Both pictureUrl and link must
                // therefore be absolute URLs.
                var imageLink = new Uri( pictureUrl );
                FB.FeedShare( toId,
                    new Uri( link ),
                    linkName,
                    linkCaption,
                    string.Empty, imageLink, string.Empty,
                    OnPostCallback );
            };
        }

        private void OnPostCallback( IShareResult result )
        {
            if (Finished)
            {
                return;
            }
            if( !string.IsNullOrEmpty( result.Error ) )
            {
                Log.E( "Post failed: " + result.Error );
                MessageQueue.Instance.ScheduleNextFrame( () => Finish( false, result.Error ) );
            }
            else
            {
                // Json.Deserialize gives a dictionary only for a JSON object. Anything else makes
                // resultReponse null.
                var resultReponse = Json.Deserialize( result.RawResult ) as Dictionary<string, object>;
                if( resultReponse == null )
                {
                    // An answer that cannot be parsed is still treated as success, with only a
                    // warning.
                    MessageQueue.Instance.ScheduleNextFrame( () => FinishSuccessfully() );
                    Log.W( "No understandable answer" );
                    return;
                }

                // Convert.ToBoolean accepts both bool and the strings "true"/"false". So
                // {"cancelled":true} fails with "User cancelled publishing", while
                // {"cancelled":"false"} succeeds.
                if( resultReponse.ContainsKey( "cancelled" )
                    && Convert.ToBoolean( resultReponse[ "cancelled" ] ) )
                {
                    MessageQueue.Instance.ScheduleNextFrame( () => Finish( false, "User cancelled publishing") );
                }
                else
                {
                    MessageQueue.Instance.ScheduleNextFrame( () => FinishSuccessfully() );
                }
            }
        }
    }
}
