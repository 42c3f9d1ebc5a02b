using System;
using System.Collections;
using System.Collections.Generic;

namespace WELDAZO.Generic.Routines
{
    /// <summary>
    /// Runs a coroutine body with the yields Unity's coroutines understand plus three of its own:
    /// a yielded IEnumerator (another Routine, a Wait, any iterator) runs nested until it ends and
    /// the body then goes on in the same step; Finally.Action registers an action run when this
    /// routine ends, in reverse order of registration, whether it ends normally, by Exit.With or
    /// by Break; Exit.With ends this routine at once with its value. Null ends the step; any
    /// other value ends the step and is left in Current for the caller (Unity's StartCoroutine
    /// waits on a WaitForSeconds, a RoutinesSet just goes on next step).
    /// </summary>
    public class Routine : IRoutine
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private readonly List<Action> _finallyActions = new List<Action>();
        private object _current;

        public Routine(IEnumerator body)
        {
            _stack.Push(body);
        }

        /// <summary>
        /// Creates the routine and runs its first step at once.
        /// </summary>
        public static Routine Run(IEnumerator body)
        {
            var routine = new Routine(body);
            routine.MoveNext();
            return routine;
        }

        public bool IsStarted { get; private set; }

        public bool IsFinished { get; private set; }

        public object ExitValue { get; private set; }

        public object Current
        {
            get { return _current; }
        }

        public bool MoveNext()
        {
            if (IsFinished)
            {
                return false;
            }
            IsStarted = true;
            _current = null;
            while (_stack.Count > 0)
            {
                var top = _stack.Peek();
                if (!top.MoveNext())
                {
                    _stack.Pop();
                    continue;
                }
                var yielded = top.Current;
                var finallyAction = yielded as Finally;
                if (finallyAction != null)
                {
                    _finallyActions.Add(finallyAction.Callback);
                    continue;
                }
                var exit = yielded as Exit;
                if (exit != null)
                {
                    Finish(exit.Value);
                    return false;
                }
                var nested = yielded as IEnumerator;
                if (nested != null)
                {
                    _stack.Push(nested);
                    continue;
                }
                _current = yielded;
                return true;
            }
            Finish(null);
            return false;
        }

        public void Break()
        {
            if (!IsFinished)
            {
                Finish(null);
            }
        }

        public void Reset()
        {
            throw new NotSupportedException("A routine cannot be restarted.");
        }

        private void Finish(object exitValue)
        {
            IsFinished = true;
            ExitValue = exitValue;
            _current = null;
            _stack.Clear();
            for (var i = _finallyActions.Count - 1; i >= 0; i--)
            {
                _finallyActions[i]();
            }
            _finallyActions.Clear();
        }
    }
}
