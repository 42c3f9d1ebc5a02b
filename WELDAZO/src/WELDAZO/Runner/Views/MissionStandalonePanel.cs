/*
 * Holds inspector references for a mission progress panel; it has no logic and other code reads
 * these fields.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MissionStandalonePanel : MonoBehaviour
    {
        public UILabel ProgressBarLabel;
    
        public UISprite ProgressBarFill;

        public GameObject MissionMore;

        public UILabel MoreMissionsCount;

        public UILabel MissionSetNumberText;
    }
}
