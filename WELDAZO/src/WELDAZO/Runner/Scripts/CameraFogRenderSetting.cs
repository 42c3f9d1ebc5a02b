/*
 * Overrides RenderSettings.fog for this one camera. Before it renders, the global value is saved
 * and replaced with _fog. After it renders, the saved value is put back. With global fog on and
 * _fog off, this camera draws without fog while the others keep it.
 */
using UnityEngine;


namespace WELDAZO.Runner.Scripts
{
    [RequireComponent(typeof(Camera))]
    public class CameraFogRenderSetting : MonoBehaviour
    {
        [SerializeField]
        private bool _fog;

        private bool _globalFog;
        private bool _settingsUpdated;
        
        protected void OnPreRender()
        {
            if (!this.enabled)
            {
                return;
            }

            _globalFog = RenderSettings.fog;            
            RenderSettings.fog = _fog;
            // Marks that a swap happened, so the restore step runs only after a real swap. For
            // example, it is skipped if the component was disabled before this render.
            _settingsUpdated = true;
        }

        protected void OnPostRender()
        {
            if (!_settingsUpdated)
            {
                return;
            }

            RenderSettings.fog = _globalFog;
            _settingsUpdated = false;
        }

    }
}
