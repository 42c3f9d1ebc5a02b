using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Debug line on the HUD with the frame rate, refreshed on each HUD update.
    /// </summary>
    public class HudDebugView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _label;

        public void UpdateState()
        {
            var deltaTime = Time.smoothDeltaTime;
            _label.SetText(deltaTime > 0f ? string.Format("{0:0} FPS", 1f / deltaTime) : string.Empty);
        }
    }
}
