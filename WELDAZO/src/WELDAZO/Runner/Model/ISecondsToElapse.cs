namespace WELDAZO.Runner.Model
{
  /// <summary>
  /// Represents an object which will provide information about how many 
  /// seconds to elapse to complete some event.
  /// </summary>
  /// <remarks>
  /// Added in order to provide seconds to elapse in main menu tab sequence
  /// </remarks>
  public interface ISecondsToElapse
  {
    /// <summary>
    /// Seconds as a float. Fractions are kept, so round only for display.
    /// </summary>
    float SecondsToElapse { get; }
  }
}
