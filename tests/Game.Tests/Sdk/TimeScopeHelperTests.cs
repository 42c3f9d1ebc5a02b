/*
 * Checks the interval name TimeScopeHelper gives three leaderboard TimeScope values, with one data
 * row for each case.
 */
using RalneVan.Leaderboards;
using Xunit;

namespace Game.Tests.Sdk
{
    public class TimeScopeHelperTests
    {
        [Theory]
        [InlineData(TimeScope.TenMinutes, "10minutely")]
        [InlineData(TimeScope.Daily, "daily")]
        [InlineData(TimeScope.AllTime, "overall")]
        public void Scopes_are_sent_under_their_interval_names(TimeScope scope, string name)
        {
            Assert.Equal(name, TimeScopeHelper.TimeScopeToString(scope));
        }
    }
}
