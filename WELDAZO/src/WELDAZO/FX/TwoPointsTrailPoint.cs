namespace WELDAZO.FX
{
    /// <summary>
    /// One sample of a two-point trail, as ITwoPointsTrailMeshBuilder.AddPoint takes it; nothing in
    /// the game makes one.
    /// </summary>
    public class TwoPointsTrailPoint
    {
    }
}
