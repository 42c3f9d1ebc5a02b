/*
 * Bridges Java task listener callbacks to C# delegates, in one generic form that converts a Java
 * result object and one form for tasks that finish without a result. The base proxy hands each
 * Java call to GetCallback with its method name and arguments, and GetCallback returns the action
 * to run. Each known method name gets an action, which is a no-op when no delegate was given. Any
 * other name gets null.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan.Android
{
    /// <summary>
    /// The generic proxy turns the Java result of onTaskSucceeded into a TResult, either with the
    /// converter passed in or with an overriding Convert.
    /// </summary>
    internal class AsyncTaskListenerProxy<TResult> : RalneVanJavaProxy
        where TResult : class
    {
        private const string DefaultClassName = "net.ralnevan.androidsdk.common.AsyncTaskWithResultListener";

        private readonly IAsyncTaskListener<TResult>  _listener;

        private readonly Action<TResult> _onSuccess;
        private readonly Action<string>  _onFail;

        /// <summary>
        /// Only the public constructors set this. A subclass built through a protected constructor
        /// has no converter, so it must override Convert or every success callback throws.
        /// </summary>
        private readonly Func<AndroidJavaObject, TResult> _converter;

        /// <summary>
        /// The listener's two methods become the success and failure delegates. A null listener
        /// fails here, before the constructor body runs.
        /// </summary>
        public AsyncTaskListenerProxy([NotNull] IAsyncTaskListener<TResult> listener,
                                      [NotNull] Func<AndroidJavaObject, TResult> converter,
                                      bool disposeArgs = true)
            : this(listener.OnTaskSucceeded, listener.OnTaskFailed, DefaultClassName, disposeArgs)
        {
            _listener = listener;

            _converter = converter;
        }

        public AsyncTaskListenerProxy(Action<TResult> onSuccess,
                                      Action<string>  onFail,
                                      [NotNull] Func<AndroidJavaObject, TResult> converter,
                                      bool disposeArgs = true)
            : base(DefaultClassName, disposeArgs)
        {
            _onSuccess = onSuccess;
            _onFail    = onFail;

            _converter = converter;
        }

        /// <summary>
        /// Lets a subclass name its own Java listener class. No converter is stored, so the
        /// subclass supplies Convert.
        /// </summary>
        protected AsyncTaskListenerProxy([NotNull] IAsyncTaskListener<TResult> listener,
                                         string                                @class,
                                         bool                                  disposeArgs = true)
            : this(listener.OnTaskSucceeded, listener.OnTaskFailed, @class, disposeArgs)
        {
            _listener = listener;
        }

        protected AsyncTaskListenerProxy(Action<TResult> onSuccess,
                                         Action<string>  onFail,
                                         string           @class,
                                         bool             disposeArgs = true)
            : base(@class, disposeArgs)
        {
            _onSuccess = onSuccess;
            _onFail    = onFail;
        }

        protected override Action GetCallback(string methodName, AndroidJavaObject[] javaArgs)
        {
            switch (methodName)
            {
                // The result is converted while GetCallback runs, so the returned action holds
                // only the converted TResult and not the Java argument. The asserts require at
                // least one non-null argument.
                case "onTaskSucceeded":
                {
                    if (_onSuccess != null)
                    {
                        Assert.Is(javaArgs.Length > 0);
                        Assert.Is(javaArgs[0] != null);

                        var result = Convert(javaArgs[0]);

                        return () => _onSuccess(result);
                    }

                    return () => { };
                }
                case "onTaskFailed":
                {
                    if (_onFail != null)
                    {
                        // The failure text is the Java toString of the first argument. With no
                        // arguments the delegate receives an empty string.
                        var message = javaArgs != null && javaArgs.Length > 0
                            ? javaArgs[0].Call<string>("toString")
                            : "";

                        return () => _onFail(message);
                    }

                    return () => { };
                }

                // Null is kept for names this proxy does not handle. A known name with no delegate
                // gets a no-op action instead.
                default:
                    return null;
            }
        }

        /// <summary>
        /// The default goes through the converter given to the public constructor and throws
        /// NotImplementedException when there is none.
        /// </summary>
        protected virtual TResult Convert(AndroidJavaObject obj)
        {
            if (_converter != null)
            {
                return _converter(obj);
            }

            throw new NotImplementedException(GetType() + ": converter is not implemented.");
        }
    }

    /// <summary>
    /// The same bridge for Java tasks that finish without a result.
    /// </summary>
    internal class AsyncTaskListenerProxy : RalneVanJavaProxy
    {
        private const string DefaultClassName = "net.ralnevan.androidsdk.common.AsyncTaskListener";

        private readonly Action         _onSuccess;
        private readonly Action<string> _onFail;

        public AsyncTaskListenerProxy([NotNull] IAsyncTaskListener listener, bool disposeArgs = true)
            : this(listener.OnTaskSucceeded, listener.OnTaskFailed, disposeArgs)
        {
        }

        public AsyncTaskListenerProxy(Action onSuccess, Action<string> onFail, bool disposeArgs = true)
            : base(DefaultClassName, disposeArgs)
        {
            _onSuccess = onSuccess;
            _onFail    = onFail;
        }

        protected override Action GetCallback(string methodName, AndroidJavaObject[] javaArgs)
        {
            switch (methodName)
            {
                case "onTaskSucceeded":
                    // The stored success delegate is returned as is, since a task without a result
                    // has nothing to convert.
                    return _onSuccess ?? (() => { });

                case "onTaskFailed":
                {
                    if (_onFail != null)
                    {
                        // Same rule as the generic form: toString of the first argument, or an
                        // empty string when there are no arguments.
                        var message = javaArgs != null && javaArgs.Length > 0
                            ? javaArgs[0].Call<string>("toString")
                            : "";

                        return () => _onFail(message);
                    }

                    return () => { };
                }

                default:
                    return null;
            }
        }
    }
}
