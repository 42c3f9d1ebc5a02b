using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using ChartboostSDK;
using WELDAZO.Runner;

namespace Game.Tests
{
    /// <summary>
    /// Static events (the game's, and the ad stand-ins'), the ads the stand-ins hold and the texts
    /// Localization has read outlive Player.Reset, so an earlier session's controllers and stats
    /// would still hear, answer and throw on this session's events, and another test's texts would
    /// show. A booted test starts them afresh, as a new process would.
    /// </summary>
    internal static class NewProcess
    {
        public static void Start()
        {
            Localization.localizationHasBeenSet = false;
            foreach (var type in typeof(RunnerContext).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
            foreach (var type in new[] { typeof(FuseSDK), typeof(Chartboost) })
            {
                foreach (var field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                {
                    if (field.GetValue(null) is IEnumerable set && !(set is Delegate))
                    {
                        set.GetType().GetMethod("Clear").Invoke(set, null);
                    }
                }
            }
        }
    }
}
