/*
 * Target operating systems, with Unknown for anything else.
 */
namespace WELDAZO.Unity.Platform
{
  public enum OperatingSystem
  {
    iOS,
    Android,
    Unknown
  }
}
