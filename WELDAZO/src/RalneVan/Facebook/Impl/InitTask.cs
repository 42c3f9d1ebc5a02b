/*
 * Wraps FB.Init as a task that finishes successfully when the SDK calls back after init. Nothing
 * here ever finishes it with failure.
 */
using Facebook.Unity;

namespace RalneVan.Facebook.Impl
{
    internal class InitTask : BasicTask
    {
        public InitTask()
        {
            Action = () =>
                         {
                             FB.Init( OnInitComplete );
                         };
        }

        private void OnInitComplete()
        {
            FinishSuccessfully();
        }
    }
}
