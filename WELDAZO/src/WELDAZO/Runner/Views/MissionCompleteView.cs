/*
 * Writes the mission score multiplier, as decimal text, into its label when the mission-complete
 * popup is filled.
 */
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MissionCompleteView : MonoBehaviour
    {
        [SerializeField] private UILabel _missionScoreLabel;

        public void SetValues(int missionMultiplier)
        {
            _missionScoreLabel.SetText(missionMultiplier.ToString());
        }
    }
}
