using System;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Sits on the character model and turns the animation events of its start clips into
    /// events: the parkour into the run is over, the character has landed on the parkour, the
    /// bus men are out of sight.
    /// </summary>
    public class AnimationEventReciever : MonoBehaviour
    {
        public event Action ParkourFinished;

        public event Action LandedOnParkour;

        public event Action BusMenNotVisible;

        public void OnParkourFinished()
        {
            ParkourFinished.Dispatch();
        }

        public void OnLandedOnParkour()
        {
            LandedOnParkour.Dispatch();
        }

        public void OnBusMenNotVisible()
        {
            BusMenNotVisible.Dispatch();
        }
    }
}
