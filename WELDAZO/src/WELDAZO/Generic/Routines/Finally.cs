namespace WELDAZO.Generic.Routines
{
    /// <summary>
    /// Yielded inside a Routine: yield return Finally.Action(...) registers an action that runs
    /// when the routine ends, however it ends. It costs no step.
    /// </summary>
    public sealed class Finally
    {
        private Finally(System.Action action)
        {
            Callback = action;
        }

        public System.Action Callback { get; private set; }

        public static Finally Action(System.Action action)
        {
            return new Finally(action);
        }
    }
}
