/*
 * Turns off every enabled scene camera that has no NGUI camera component when Disable becomes
 * true, remembering each one it turned off, and turns exactly those back on when Disable becomes
 * false. The flag and the remembered list are shared state for the whole program.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Runner.UI.NGUI
{
    /// <summary>
    /// Turns the scene cameras (every enabled camera that is not an NGUI camera) off while a view
    /// covers the scene, and back on afterwards.
    /// </summary>
    public static class CameraDisabler
    {
        private static readonly List<Camera> _disabledCameras = new List<Camera>();

        private static bool _disable;

        public static bool Disable
        {
            get { return _disable; }
            set
            {
                // Setting the same value again does nothing, so only a real change from on to off,
                // or back, touches any camera.
                if (_disable == value)
                {
                    return;
                }

                _disable = value;

                if (value)
                {
                    foreach (var camera in Camera.allCameras)
                    {
                        if (camera.GetComponent<UICamera>() == null)
                        {
                            camera.enabled = false;
                            // Only cameras turned off here are remembered, so a camera that was
                            // already off stays off when Disable goes back to false.
                            _disabledCameras.Add(camera);
                        }
                    }
                }
                else
                {
                    foreach (var camera in _disabledCameras)
                    {
                        // A remembered camera destroyed while it was off, for example with its
                        // scene, is skipped.
                        if (camera != null)
                        {
                            camera.enabled = true;
                        }
                    }

                    // The list is cleared so that the next true collects only the cameras that are
                    // enabled at that moment.
                    _disabledCameras.Clear();
                }
            }
        }
    }
}
