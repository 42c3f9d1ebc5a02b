using System.Collections;

namespace WELDAZO.Generic.Routines
{
    /// <summary>
    /// Interface that represents different ways of executing the code constantly during different phases of the game cycle.
    /// <para></para>
    /// <example>
    /// Reference usage example
    /// <code>
    /// IEnumerator Start() {
    ///     // this will yield at MoveNext()->Current call
    ///     // and execute the code in between of them in proper game cycle phase.
    ///     while(true) {
    ///         DoSomething();
    ///         yield return null;
    ///     }
    /// }
    /// </code>
    /// </example>
    /// </summary>
    public interface IRoutine : IEnumerator {
        /// <summary>
        /// IsStarted and IsFinished let callers poll a routine without stepping it.
        /// </summary>
        bool IsStarted { get; }

        bool IsFinished { get; }

        /// <summary>
        /// Stops the routine before it reaches its end.
        /// </summary>
        void Break();

        /// <summary>
        /// Holds the value the routine ended with.
        /// </summary>
        object ExitValue { get; }
    }
}
