using System.Collections.Generic;

namespace WELDAZO.Generic.Routines
{
    /// <summary>
    /// Routines stepped together by their owner, one MoveNext per frame; ended ones are dropped.
    /// </summary>
    public class RoutinesSet
    {
        private readonly List<IRoutine> _routines = new List<IRoutine>();

        public void Add(IRoutine routine)
        {
            _routines.Add(routine);
        }

        /// <summary>
        /// Steps each routine once (routines added meanwhile wait for the next call); true while
        /// any routine is left.
        /// </summary>
        public bool MoveNext()
        {
            var routines = _routines.ToArray();
            for (var i = 0; i < routines.Length; i++)
            {
                if (!routines[i].MoveNext())
                {
                    _routines.Remove(routines[i]);
                }
            }
            return _routines.Count > 0;
        }

        /// <summary>
        /// Stops every routine (their Finally actions run) and drops them.
        /// </summary>
        public void Clear()
        {
            var routines = _routines.ToArray();
            _routines.Clear();
            for (var i = 0; i < routines.Length; i++)
            {
                routines[i].Break();
            }
        }
    }
}
