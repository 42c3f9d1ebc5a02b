using UnityEngine;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// An animation curve kept as an asset, so views share one jump or slowdown curve.
    /// </summary>
    public class StorableAnimationCurve : ScriptableObject
    {
        public AnimationCurve Curve;
    }
}
