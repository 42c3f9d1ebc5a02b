namespace WELDAZO.Generic.Routines
{
    public static class RoutineExecute
    {
        /// <summary>
        /// Runs one step of routine; false once it has ended, so
        /// while (RoutineExecute.Execute(r)) yield return null; drives it one step per frame.
        /// </summary>
        public static bool Execute(IRoutine routine)
        {
            return routine.MoveNext();
        }
    }
}
