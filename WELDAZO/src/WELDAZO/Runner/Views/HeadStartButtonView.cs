using System;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Level;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// A head-start button on the HUD for one power-up type. It is shown only while the player
    /// has some of that power-up, and goes once pressed.
    /// </summary>
    public class HeadStartButtonView : MonoBehaviour
    {
        [SerializeField]
        private PowerupType _type;

        [SerializeField]
        private UILabel _quantityLabel;

        private ushort _quantity;

        public event Action<HeadStartButtonView> Pressed;

        public PowerupType Type
        {
            get { return _type; }
        }

        public ushort Quantity
        {
            get { return _quantity; }
            set
            {
                _quantity = value;
                _quantityLabel.SetText(value);
                gameObject.SetActive(value > 0);
            }
        }

        private void OnClick()
        {
            if (_quantity == 0)
            {
                return;
            }

            Pressed.Dispatch(this);
            gameObject.SetActive(false);
        }
    }
}
