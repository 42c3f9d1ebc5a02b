/*
 * Checks BasicTask's timing on the message queue. Listeners hear of a finish on the next queue
 * frame, not during Start, and a listener added after the finish is called at once. A failure
 * reaches only fail listeners, with both its error and its result kept. Retry waits out its delay
 * before the action runs again.
 */
using RalneVan;
using UnityEngine.Host;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Sdk
{
    [Collection("Unity player")]
    public class TaskTests
    {
        [Fact]
        public void A_finished_task_tells_its_listeners_on_the_next_queue_frame()
        {
            SdkHost.StartQueue();
            ITask seen = null;
            var task = new BasicTask();
            task.Action = () => task.FinishSuccessfully();
            task.NotifyWhenFinished(t => seen = t);

            task.Start();
            // The listener has not been called yet; the Player.Step below is what delivers the
            // finish to it.
            Assert.Null(seen);
            Player.Step();

            Assert.Same(task, seen);
            Assert.True(task.Success);
            ITask late = null;
            // This listener is added after the finish, so it is called right away, with no Step in
            // between.
            task.NotifyWhenFinished(t => late = t);
            Assert.Same(task, late);
        }

        [Fact]
        public void A_failed_task_reports_its_error_and_result_to_fail_listeners_only()
        {
            SdkHost.StartQueue();
            bool succeeded = false, failed = false;
            var task = new BasicTask<string>();
            task.Action = () => task.FinishUnsuccessfully("cached", "no network");
            task.NotifyWhenSuccess(t => succeeded = true).NotifyWhenFail(t => failed = true);

            task.Start();
            Player.Step();

            Assert.True(failed);
            Assert.False(succeeded);
            Assert.True(task.IsFailed());
            Assert.Equal("no network", task.ErrorMessage);
            Assert.Equal("cached", task.Result);
        }

        [Fact]
        public void A_retried_task_starts_again_only_when_its_delay_has_run_out()
        {
            SdkHost.StartQueue();
            int runs = 0;
            var task = new BasicTask();
            task.Action = () => { runs++; task.Finish(false, "timed out"); };
            task.Start();
            Player.Step();

            // With a delay of 1, playing 0.9 leaves one run; another 0.2 takes the total to 1.1,
            // past the delay, so the second run happens.
            task.Retry(1f);
            Player.RunFor(0.9f);
            Assert.Equal(1, runs);
            Player.RunFor(0.2f);

            Assert.Equal(2, runs);
            Assert.Equal("timed out", task.ErrorMessage);
        }
    }
}
