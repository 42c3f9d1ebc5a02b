/*
 * Names the three lanes, from left to right.
 */
namespace WELDAZO.Runner.Level
{
    public enum Lane
    {
        Left,
        Center,
        Right
    }
}
