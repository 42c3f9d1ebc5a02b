/*
 * A message-send task that is finished by SendMessageListenerProxy, with either success or failure
 * plus a temporary-error flag.
 */
using RalneVan.Chats;

namespace RalneVan.Android.Chats
{
    internal class SendMessageTask : BasicTask, ISendMessageTask
    {
        private ChatMessageId ChatMessageId { set; get; }
        private string        ErrorMessage   { set; get; }
        private bool          ErrorIsTemporary
        {
            set;
            get;
        }

        public void OnTaskSucceeded()
        {
            FinishSuccessfully();
        }

        public void OnTaskFailed(string errorMessage, bool errorIsTemporary)
        {
            // The flag is stored before Finish, so it is already set when the task finishes.
            ErrorIsTemporary = errorIsTemporary;

            Finish(false, errorMessage);
        }
    }
}
