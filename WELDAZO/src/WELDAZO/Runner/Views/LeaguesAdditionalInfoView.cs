/*
 * Shows one text value, the multiplier, on a label.
 */
using UnityEngine;
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Views
{
    public class LeaguesAdditionalInfoView : MonoBehaviour
    {
        [SerializeField] private UILabel _multiplierLabel;

        public void SetInfo(string info) {
            _multiplierLabel.SetText(info);
        }
    }
}
