/*
 * Logs into Facebook with read permissions, and ConvertPermissions makes sure email and
 * user_friends are always among them. OnLoginCallback turns the SDK result into one Finish call.
 * It checks, in order, for a null result, a cancel, an error and a non-empty raw result; anything
 * else is a failure.
 */
using Facebook.Unity;
using System.Linq;
using UnityEngine;

namespace RalneVan.Facebook.Impl
{
    internal class FacebookLogin : FacebookRequestTask
    {
        private const string LoggedInKey = "is_logged_in";
        private const float IosTimeout = 4;

        public FacebookLogin( params string[] permissions )
        {
            Action = () =>
                         {
                             var convertedPermissions = ConvertPermissions( permissions );
                             Log.D( "Permissions: " + convertedPermissions );
                             FB.LogInWithReadPermissions( convertedPermissions, OnLoginCallback );
                         };
        }

        /// <summary>
        /// Keeps the caller's order and any duplicates, and only appends what is missing. For
        /// example ["public_profile"] becomes ["public_profile", "email", "user_friends"], and
        /// ["email"] becomes ["email", "user_friends"].
        /// </summary>
        private string[] ConvertPermissions( string[] permissions )
        {
            var retVal = permissions.ToList();
            if( !retVal.Contains( FacebookPermissions.Email ) )
            {
                retVal.Add( FacebookPermissions.Email );
            }
            if( !retVal.Contains( FacebookPermissions.UserFriends ) )
            {
                retVal.Add( FacebookPermissions.UserFriends );
            }

            return retVal.ToArray();
        }

        private void OnLoginCallback( ILoginResult result )
        {
            // A callback that comes after the task has already finished is ignored.
            if (Finished)
            {
                return;
            }
            if( result == null )
            {
                Log.E( "Facebook responce is empty" );
                Finish( false, "Facebook responce is empty");
            }
            else if( result.Cancelled )
            {
                // Canceled is set at once, but Finish waits until the next frame. Until then
                // Canceled is true while Finished is still false.
                Canceled = true;
                Log.I( "Facebook login cancelled" );
                MessageQueue.Instance.ScheduleNextFrame(() => Finish( false, "Cancelled" ));
                
            }
            else if( !string.IsNullOrEmpty( result.Error ) )
            {
                Log.E( "Facebook error Response:\n" + result.Error );
                Finish( false, "Login info not found!");
            }
            else if( !string.IsNullOrEmpty( result.RawResult ) )
            {
                Log.I( "Facebook login succeeded" );
                FinishSuccessfully();
            }
            else
            {
                Log.E( "Facebook responce is empty" );
                Finish( false, "Facebook responce is empty");
            }
        }
    }
}
