using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using WELDAZO.Runner;

namespace Game.Tests
{
    /// <summary>
    /// Static events (the game's, and the ad stand-ins'), static collections (the ads the stand-ins
    /// hold, the game screen's button locks, the views' and debug keys' registers...), Facebook's
    /// initialization and the texts Localization has read outlive Player.Reset, so an earlier
    /// session's controllers and stats would still hear, answer and throw on this session's events,
    /// a lock its closed screen left held would still hold this session's buttons, and another
    /// test's texts would show. A booted test starts them afresh, as a new process would.
    /// </summary>
    internal static class NewProcess
    {
        public static void Start()
        {
            Localization.localizationHasBeenSet = false;
            typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
            foreach (var type in typeof(RunnerContext).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.IsLiteral)
                    {
                        continue;
                    }
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        if (!field.IsInitOnly)
                        {
                            field.SetValue(null, null);
                        }
                    }
                    else if (typeof(IEnumerable).IsAssignableFrom(field.FieldType) && !field.FieldType.IsArray && field.FieldType != typeof(string))
                    {
                        var set = field.GetValue(null);
                        var clear = set == null ? null : set.GetType().GetMethod("Clear", Type.EmptyTypes);
                        if (clear != null)
                        {
                            clear.Invoke(set, null);
                        }
                    }
                }
            }
        }
    }
}
