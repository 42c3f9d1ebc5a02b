namespace WELDAZO.Runner.Model
{
    /// <summary>
    /// GameState indexes its transition table by these byte values, so the six members keep this
    /// order: Menu -> Starting -> Running/Paused, Running -> Paused/Crashed, Paused -> Starting,
    /// Running or Finished, Crashed -> Running (continued) or Finished, Finished -> Menu.
    /// </summary>
    public enum RunState : byte
    {
        Menu,
        Starting,
        Running,
        Paused,
        Crashed,
        Finished
    }
}
