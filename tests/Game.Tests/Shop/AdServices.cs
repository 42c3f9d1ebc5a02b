using System;
using System.Collections;
using System.Reflection;
using ChartboostSDK;

namespace Game.Tests.Shop
{
    /// <summary>
    /// The ad stand-ins keep their listeners and cached ads in static state, which outlives
    /// Player.Reset: an earlier session's AdController would still hear (and answer) this session's
    /// ads. A test starts them afresh, as a new process would.
    /// </summary>
    internal static class AdServices
    {
        public static void Forget()
        {
            foreach (var type in new[] { typeof(FuseSDK), typeof(Chartboost) })
            {
                foreach (var field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(null, null);
                    }
                    else if (field.GetValue(null) is IEnumerable set)
                    {
                        set.GetType().GetMethod("Clear").Invoke(set, null);
                    }
                }
            }
        }
    }
}
