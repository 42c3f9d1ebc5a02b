/*
 * Turns an OnOpen message, such as one from an animation event, into the Opened event.
 */
namespace WELDAZO.Runner.Views.ElletraBag
{
    using System;
    using Generic.Extensions;
    using UnityEngine;

    public class ElletraBagAC : MonoBehaviour
    {
        public event Action Opened;

        public Animator Animator;

        void OnOpen()
        {
            Opened.Dispatch();
        }
    }
}
