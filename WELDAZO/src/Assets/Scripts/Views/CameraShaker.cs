/*
 * Plays camera shake animations by raising a named flag on an AnimatorStateHandler wrapped around
 * the required Animator, with one flag for each CameraShakeType. Awake registers a callback for
 * each matching base-layer state that lowers that flag again, and Update ticks the handler every
 * frame.
 */
using System;
using WELDAZO.Animation;
using UnityEngine;

namespace Assets.Scripts.Views
{
    using Assets.Scripts.Views.Enums;

    [RequireComponent(typeof(Animator))]
    public class CameraShaker : MonoBehaviour
    {
        private AnimatorStateHandler _stateHandler;

        private void Awake()
        {
            this._stateHandler = new AnimatorStateHandler(this.GetComponent<Animator>());
            // Handlers use the full path BaseLayer.<name> while the flags use the bare name, and
            // the two must stay in step for a flag to be cleared.
            this._stateHandler.AddHandler("BaseLayer.Stumble", () =>
            {
                this._stateHandler["Stumble"] = false;

            }, 0f);
            this._stateHandler.AddHandler("BaseLayer.Landing", () =>
            {
                this._stateHandler["Landing"] = false;

            }, 0f);
            this._stateHandler.AddHandler("BaseLayer.FullColliding", () =>
            {
                this._stateHandler["FullColliding"] = false;

            }, 0f);
            this._stateHandler.AddHandler("BaseLayer.CollidingWithScooter", () =>
            {
                this._stateHandler["CollidingWithScooter"] = false;

            }, 0f);
        }
        
        public void Shake(CameraShakeType shakeType)
        {
            switch (shakeType)
            {
                case CameraShakeType.Stumble:
                    this._stateHandler["Stumble"] = true;
                    break;
                case CameraShakeType.Landing:
                    this._stateHandler["Landing"] = true;
                    break;
                case CameraShakeType.FullColliding:
                    this._stateHandler["FullColliding"] = true;
                    break;
                case CameraShakeType.CollidingWithScooter:
                    this._stateHandler["CollidingWithScooter"] = true;
                    break;
                default:
                    // Enum values without a case throw instead of being ignored.
                    throw new ArgumentOutOfRangeException("shakeType");
            }
        }
        
        public void Update()
        {
            // Skips ticking if Awake has not built the handler.
            if (this._stateHandler != null)
            {
                this._stateHandler.Update();
            }
        }
    }
}
