/*
 * Unity component holding a bag identifier that is set at runtime and not serialized.
 */
namespace WELDAZO.Runner.Views
{
    using UnityEngine;
    
    internal class BagType : MonoBehaviour
    {
        [System.NonSerialized]
        public string BagId;
    }
}
