using System;
using strange.extensions.mediation.impl;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Hands Unity's frame callbacks and the application's pause, focus and quit on to its
    /// mediator, which drives the run with them.
    /// </summary>
    public class GameUpdateView : View
    {
        public event Action<bool> OnPause;

        public event Action OnQuit;

        public event Action<float> OnUpdate;

        public event Action<float> OnFixedUpdate;

        public event Action<float> OnLateUpdate;

        private void Update()
        {
            OnUpdate.Dispatch(Time.deltaTime);
        }

        private void FixedUpdate()
        {
            OnFixedUpdate.Dispatch(Time.fixedDeltaTime);
        }

        private void LateUpdate()
        {
            OnLateUpdate.Dispatch(Time.deltaTime);
        }

        private void OnApplicationPause(bool pause)
        {
            OnPause.Dispatch(pause);
        }

        /// <summary>
        /// Losing the focus counts as a pause, getting it back as the end of one.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            OnPause.Dispatch(!focus);
        }

        private void OnApplicationQuit()
        {
            OnQuit.Dispatch();
        }
    }
}
