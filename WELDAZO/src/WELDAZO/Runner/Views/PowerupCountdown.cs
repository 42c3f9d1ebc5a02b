/*
 * Shows one active power-up as an icon with a coloured fill sprite that counts down. Init sets
 * which power-up it stands for, its icon and its colour. Callers then drive FillAmount, usually
 * from 1 down to 0, as the power-up runs out.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Unity adds a UISprite and a TweenFillAmount to the object if they are missing.
    /// </summary>
    [RequireComponent(typeof(UISprite), typeof(TweenFillAmount))]
    public class PowerupCountdown : MonoBehaviour
    {
        [SerializeField]
        private UISprite _powerupIcon;

        [SerializeField]
        private UISprite _countdownSprite;

        public Level.PowerupType PowerupType { get; private set; }

        public Color CountdownColor
        {
            get { return _countdownSprite.color; }
            private set { _countdownSprite.color = value; }
        }

        /// <summary>
        /// Write-only. The value goes straight to the sprite's fillAmount, whose usual range is 0
        /// to 1.
        /// </summary>
        public float FillAmount
        {
            set { _countdownSprite.fillAmount = value; }
        }

        public void Init(Level.PowerupType powerup, string icon, Color color)
        {
            PowerupType = powerup;

            _powerupIcon.SetSprite(icon);
            CountdownColor = color;
        }
    }
}
