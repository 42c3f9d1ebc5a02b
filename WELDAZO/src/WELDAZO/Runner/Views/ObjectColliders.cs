/*
 * Empty marker component, allowed only once per GameObject.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    [DisallowMultipleComponent]
    public class ObjectColliders : MonoBehaviour
    {
    }
}
