using System;

namespace RalneVan.Facebook
{
    /// <summary>
    /// A Facebook request (log-in, post, invite...): a failure is either the user's cancel
    /// (Canceled) or an error (ErrorMessage).
    /// </summary>
    public interface IFacebookRequestTask : ITask
    {
        bool Canceled { get; }

        IFacebookRequestTask NotifyWhenFinished(Action<IFacebookRequestTask> callback);
    }
}
