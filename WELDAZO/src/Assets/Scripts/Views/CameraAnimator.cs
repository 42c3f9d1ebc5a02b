/*
 * Drives camera reactions through an Animator wrapped in an AnimatorStateHandler. Shake and
 * StartGame raise a named flag, and the callback that Awake registers for the state of the same
 * name lowers that flag again. Update ticks the handler every frame. Reset moves the camera back
 * to the local position captured in Start and jumps the Animator to the end of the Stumble state.
 */
using System;
using WELDAZO.Animation;
using UnityEngine;

namespace Assets.Scripts.Views
{
    using Assets.Scripts.Views.Enums;

    [RequireComponent(typeof(Animator))]
    public class CameraAnimator : MonoBehaviour
    {
        /// <summary>
        /// Used both as a flag name and as the state name that Reset plays, so renaming it changes
        /// both.
        /// </summary>
        private const string IdleState = "Stumble";
        
        private AnimatorStateHandler _stateHandler;
        private UnityEngine.Vector3 _initPos;

        private void Awake()
        {
            this._stateHandler = new AnimatorStateHandler(this.GetComponent<Animator>());
            // Each handler is keyed by the state's full layer path and clears the flag that Shake
            // or StartGame raised, so the flag does not stay set once that state is handled.
            this._stateHandler.AddHandler("BaseLayer.Stumble", () =>
            {
                this._stateHandler[IdleState] = false;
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
            this._stateHandler.AddHandler("BaseLayer.Start", () => { this._stateHandler["StartGame"] = false; }, 0f);
        }

        private void Start()
        {
            // Captured in Start, which runs after Awake; a Reset called before Start restores a
            // zero vector.
            this._initPos = transform.localPosition;
        }
        
        public void Shake(CameraShakeType shakeType)
        {
            switch (shakeType)
            {
                case CameraShakeType.Stumble:
                    this._stateHandler[IdleState] = true;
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
                    // Any value without a case, such as an int cast to the enum, throws.
                    throw new ArgumentOutOfRangeException("shakeType");
            }
        }
        
        public void StartGame()
        {
            this._stateHandler["StartGame"] = true;
        }

        public void Reset()
        { 
            transform.localPosition = this._initPos;
            // Layer -1 plays the first state named Stumble on any layer, and normalized time 1
            // starts it at its end.
            this._stateHandler.Animator.Play(IdleState, -1, 1);
        }
        
        public void Update()
        {
            if (this._stateHandler != null)
            {
                this._stateHandler.Update();
            }
        }
    }
}
