/*
 * Fetches the user's granted permissions from the Graph endpoint /me/permissions. On success the
 * task result is the parsed JSON object, as a dictionary.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using RalneVan.Impl;
using System.Collections.Generic;

namespace RalneVan.Facebook.Impl
{
    public class GetPermissionsTask : BasicTask<Dictionary<string, object>>
    {
        public GetPermissionsTask()
        {
            this.Action = () =>
                          {
                              FB.API("/me/permissions", HttpMethod.GET, Callback );
                          };
        }

        private void Callback( IGraphResult result )
        {
            // Errors finish the task at once. Both success paths below are delayed to the next
            // frame.
            if( !string.IsNullOrEmpty( result.Error ) )
            {
                Log.E( "Post failed: " + result.Error );
                this.Finish( false, result.Error );
                    
            }
            else
            {
                var res = Json.Deserialize( result.RawResult ) as Dictionary<string, object>;
                if( res == null )
                {
                    // If the answer cannot be parsed, the task still succeeds but gets no
                    // dictionary.
                    MessageQueue.Instance.ScheduleNextFrame( () => FinishSuccessfully() );
                    Log.W( "No understandable answer" );
                    return;
                }
                MessageQueue.Instance.ScheduleNextFrame( () => FinishSuccessfully( res ) );
            }
        }
    }
}
