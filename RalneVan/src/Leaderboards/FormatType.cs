/*
 * Lists six format kinds: integer, four fixed-point variants, and time.
 */
namespace RalneVan.Leaderboards
{
    public enum FormatType
    {
        Integer, FixedPoint1, FixedPoint2, FixedPoint3, FixedPoint4, Time
    }
}
