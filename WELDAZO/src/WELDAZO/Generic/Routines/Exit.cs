namespace WELDAZO.Generic.Routines
{
    /// <summary>
    /// Yielded inside a Routine: yield return Exit.With(value) ends the routine (and every
    /// iterator nested in it) at once, running its Finally actions; value becomes its ExitValue.
    /// </summary>
    public sealed class Exit
    {
        private Exit(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }

        public static Exit With(object value)
        {
            return new Exit(value);
        }
    }
}
