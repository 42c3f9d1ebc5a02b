/*
 * Base for Facebook tasks. OnRequestComplete turns a generic SDK IResult into one Finish call and
 * records whether the user cancelled. NotifyWhenFinished lets callers subscribe with the
 * IFacebookRequestTask type and chain the call.
 */
using Facebook.Unity;
using System;

namespace RalneVan.Facebook.Impl
{
    public class FacebookRequestTask : BasicTask, IFacebookRequestTask
    {
        public FacebookRequestTask()
        {
        }

        public bool Canceled { get; protected set; }

        protected virtual void OnRequestComplete( IResult result )
        {
            // Results that arrive after the task finished, for example after a watchdog timeout,
            // are logged as a warning and dropped.
            if (Finished)
            {
                Log.W("{0} task already finished", GetType().Name);
                return;
            }

            if (result == null)
            {
                Log.E("{0} responce is empty", GetType().Name);
                Finish(false, "Responce is empty");
            }
            else if (result.Cancelled)
            {
                Canceled = true;
                Log.D("{0} canceled by user", GetType().Name);
                Finish(false, "Canceled");
            }

            else if (result.Error != null)
            {
                Log.E("{1} failed with error: {0}", result.Error, GetType().Name);
                Finish(false, result.Error);
            }
            else
            {
                Log.D("{0} completed successfully", GetType().Name);
                FinishSuccessfully();
            }
        }

        /// <summary>
        /// Wraps the callback so that it receives this task, typed as IFacebookRequestTask, instead
        /// of the base task. The method returns this so calls can be chained.
        /// </summary>
        public IFacebookRequestTask NotifyWhenFinished( Action<IFacebookRequestTask> callback )
        {
            base.NotifyWhenFinished( t => callback( this ) );
            return this;
        }
    }
}
