using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Runner.UI.NGUI
{
    /// <summary>
    /// Keeps the main camera off while at least one opened view covers the whole scene (the views
    /// with the standard camera disabler behaviour).
    /// </summary>
    public static class MainCameraDisabler
    {
        private static readonly HashSet<BaseUIView> _disablers = new HashSet<BaseUIView>();

        /// <summary>
        /// The main camera while it is off (Camera.main does not find a disabled camera).
        /// </summary>
        private static Camera _disabledCamera;

        /// <summary>
        /// Sets the camera state at once and forgets the views that asked for it off.
        /// </summary>
        public static void ForceState(bool disabled)
        {
            _disablers.Clear();
            Apply(disabled);
        }

        internal static void SetDisabledBy(BaseUIView view, bool disabled)
        {
            if (disabled)
            {
                _disablers.Add(view);
            }
            else if (!_disablers.Remove(view))
            {
                return;
            }

            Apply(_disablers.Count > 0);
        }

        private static void Apply(bool disabled)
        {
            if (disabled)
            {
                if (_disabledCamera == null)
                {
                    _disabledCamera = Camera.main;
                    if (_disabledCamera != null)
                    {
                        _disabledCamera.enabled = false;
                    }
                }
            }
            else if (_disabledCamera != null)
            {
                _disabledCamera.enabled = true;
                _disabledCamera = null;
            }
        }
    }
}
