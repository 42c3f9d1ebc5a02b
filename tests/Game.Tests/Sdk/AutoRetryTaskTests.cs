/*
 * Checks RetryIfFailed on a task that has already started. One task fails its first two runs and
 * succeeds on its third; another always fails and stops after its retry count. In both cases the
 * retrying task tells its listener once and carries the last result or error. Each test first
 * starts the queue through SdkHost, because the retries run on its frames.
 */
using RalneVan;
using UnityEngine.Host;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Sdk
{
    [Collection("Unity player")]
    public class AutoRetryTaskTests
    {
        [Fact]
        public void A_failing_task_is_retried_until_it_succeeds()
        {
            SdkHost.StartQueue();
            int runs = 0, calls = 0;
            var task = new BasicTask<string>();
            task.Action = () =>
            {
                if (++runs < 3) task.Finish(false, "busy");
                else task.FinishSuccessfully("scores");
            };
            task.Start();

            var retrying = task.RetryIfFailed(AutoRetryTask.Infinity, 0.5f);
            retrying.NotifyWhenFinished((ITask<string> t) => calls++);
            Player.RunFor(3f);

            Assert.Equal(3, runs);
            Assert.Equal(1, calls);
            Assert.True(retrying.Success);
            Assert.Equal("scores", retrying.Result);
        }

        [Fact]
        public void Retrying_gives_up_after_the_given_number_of_retries()
        {
            SdkHost.StartQueue();
            int runs = 0, calls = 0;
            var task = new BasicTask();
            task.Action = () => { runs++; task.Finish(false, "down"); };
            task.Start();

            var retrying = task.RetryIfFailed(2, 0.5f).NotifyWhenFinished(t => calls++);
            Player.RunFor(5f);

            // The first run plus two retries makes 1 + 2 = 3 runs, and the error reported is the
            // one from the last run.
            Assert.Equal(3, runs);
            Assert.Equal(1, calls);
            Assert.True(retrying.IsFailed());
            Assert.Equal("down", retrying.ErrorMessage);
        }
    }
}
