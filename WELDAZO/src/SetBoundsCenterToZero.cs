/*
 * Once, when Start runs, moves the center of the attached SkinnedMeshRenderer's local bounds to
 * the object's origin and keeps the bounds' size.
 */
using UnityEngine;

public class SetBoundsCenterToZero : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        var renderer = GetComponent<SkinnedMeshRenderer>();
        var localBounds = renderer.localBounds;
        localBounds.center = Vector3.zero;
        // Bounds is a struct, so the edited copy must be written back for the renderer to use the
        // new center.
        renderer.localBounds = localBounds;
    }
}
