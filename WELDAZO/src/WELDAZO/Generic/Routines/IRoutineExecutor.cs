using System.Collections;

namespace WELDAZO.Generic.Routines
{
    /// <summary>
    /// A condition with no arguments, evaluated when it is needed.
    /// </summary>
    public delegate bool Predicate();

    /// <summary>
    /// Interface for MonoBehaviors that allow user to programmatically manage the lifetime of the coroutines.
    /// <para></para>
    /// <example>
    /// Example implementation:
    /// <code>
    /// public void DoCoroutine(IEnumerator coroutine) {
    ///     Actions.Add(coroutine); // this will start coroutine execution immediately
    /// }
    /// </code>
    /// </example>
    /// </summary>
    public interface IRoutineExecutor
    {
        /// <summary>
        /// Starts the execution of the coroutine inside and returns the IRoutine instance representing it
        /// </summary>
        /// <returns>The routine.</returns>
        /// <param name="routine">Routine.</param>
        IRoutine StartRoutine(IEnumerator routine);

        /// <summary>
        /// Starts the execution of the routine and returns given IRoutine instance representing it
        /// </summary>
        /// <returns>The routine.</returns>
        /// <param name="cr">Cr.</param>
        IRoutine StartRoutine(IRoutine cr);

        /// <summary>
        /// Stops the given routine so that it no longer advances.
        /// </summary>
        void StopRoutine(IRoutine cr);
        
    /// <summary>
    /// Exposes a step value of the executor as a float.
    /// </summary>
    float ExecuteRoutineStep { get; }
    }
}
