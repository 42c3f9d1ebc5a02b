/*
 * Checks that Log drops messages below its threshold, by recording everything that reaches Unity's
 * logMessageReceived while the threshold is Warn.
 */
using System.Collections.Generic;
using RalneVan;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Sdk
{
    [Collection("Unity player")]
    public class LogTests
    {
        [Fact]
        public void Messages_below_the_threshold_are_dropped()
        {
            SdkHost.LoadPlatform();
            var logged = new List<string>();
            Application.LogCallback record = (message, stackTrace, type) => logged.Add(message);
            var threshold = Log.Threshold;
            Application.logMessageReceived += record;
            // The handler and the old threshold are restored in finally, because the player and
            // Log's threshold are shared by every test in this collection.
            try
            {
                Log.Threshold = LogLevel.Warn;
                Log.I("info {0}", 1);
                Log.W("warning {0}", 2);
            }
            finally
            {
                Application.logMessageReceived -= record;
                Log.Threshold = threshold;
            }

            Assert.DoesNotContain(logged, m => m.Contains("info 1"));
            Assert.Contains(logged, m => m.Contains("warning 2"));
        }
    }
}
