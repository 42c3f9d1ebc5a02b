/*
 * Obstacle whose activation only shows or hides its whole GameObject and which needs no setup on
 * initialize.
 */
using WELDAZO.Unity;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    [DisallowMultipleComponent]
    public class MovingObstacleObject : ObstacleObject
    {
        protected override void OnInitialize()
        {
        }

        protected override void OnActivate()
        {
            this.gameObject.SetActive(true);
        }

        protected override void OnDeactivate()
        {
            this.gameObject.SetActive(false);
        }
    }
}
