/*
 * Holds serialized references to a reward's icon sprite and label; it defines no behavior.
 */
using UnityEngine;

namespace Assets.Scripts.Views.RulesAndPrizes
{
    public class RulesAndPrizesReward : MonoBehaviour
    {
        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private UILabel _label;
    }
}
