/*
 * Turns an OnHide message, such as one from an animation event, into the Hiding event.
 */
namespace WELDAZO.Runner.Views.ElletraBag
{
    using System;
    using Generic.Extensions;
    using UnityEngine;

    public class ElletraBagTransformAC : MonoBehaviour
    {
        public event Action Hiding;

        public Animator Animator;

        void OnHide()
        {
            Hiding.Dispatch();
        }
    }
}
