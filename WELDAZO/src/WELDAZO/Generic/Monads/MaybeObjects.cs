using System;
using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Generic.Monads
{
    /// <summary>
    /// Maybe-style helpers: each step goes on only when its input is not null, so a chain of
    /// lookups needs no null checks between the steps.
    /// </summary>
    public static class MaybeObjects
    {
        /// <summary>
        /// The evaluator's result, or default(TResult) when o is null.
        /// </summary>
        public static TResult Return<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator)
            where TInput : class
        {
            return o.Return(evaluator, default(TResult));
        }

        /// <summary>
        /// The evaluator's result, or failureValue when o is null.
        /// </summary>
        public static TResult Return<TInput, TResult>(this TInput o, Func<TInput, TResult> evaluator, TResult failureValue)
            where TInput : class
        {
            return o == null ? failureValue : evaluator(o);
        }

        /// <summary>
        /// Runs action on o when o is not null, and returns o.
        /// </summary>
        public static TInput Do<TInput>(this TInput o, Action<TInput> action)
            where TInput : class
        {
            if (o != null)
            {
                action(o);
            }
            return o;
        }

        /// <summary>
        /// Logs message as an error when o is null; o is returned either way, so a following Do
        /// is skipped.
        /// </summary>
        public static TInput CheckNull<TInput>(this TInput o, string message)
            where TInput : class
        {
            if (o == null)
            {
                Debug.LogError(message);
            }
            return o;
        }

        /// <summary>
        /// The value under key, or default(TValue) when the key is absent.
        /// </summary>
        public static TValue ByKeyOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
