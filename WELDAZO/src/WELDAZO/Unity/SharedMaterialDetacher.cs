using UnityEngine;

namespace WELDAZO.Unity
{
    //Sample script for creating material copy for renderer and deleting it after ModGO unloading
    internal class SharedMaterialDetacher : MonoBehaviour
    {
        [SerializeField, HideInInspector] private Material _materialCopy;

        public void Awake()
        {
            Renderer renderer = null;
            renderer = this.GetComponent<Renderer>();
            if (renderer == null)
                return;
            // Gives this renderer its own material so property changes do not reach other
            // renderers that share it.
            _materialCopy = new Material(renderer.material);
            renderer.material = _materialCopy;
        }

        public void OnDestroy()
        {
            // Material copies are not freed along with the GameObject, so the copy is destroyed
            // here.
            if (_materialCopy != null) DestroyImmediate(_materialCopy);
        }

    }
}
