/*
 * Holds the Head transform. CharacterGeometryHelper reads its first child.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class CharacterMountPoints : MonoBehaviour
    {
        public Transform Head;
    }
}
