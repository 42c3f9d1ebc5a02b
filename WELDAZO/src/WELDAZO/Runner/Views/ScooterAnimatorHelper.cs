/*
 * Exposes EndAnimationEnded, which raises EndAnimEnded, so an animation event on this object can
 * notify subscribers.
 */
using System;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class ScooterAnimatorHelper : MonoBehaviour
    {
        public event Action EndAnimEnded;

        void EndAnimationEnded()
        {
            EndAnimEnded.Dispatch();
        }
    }
}
