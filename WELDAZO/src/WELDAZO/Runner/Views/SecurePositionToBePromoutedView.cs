using WELDAZO.Runner.Model.Contests;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class SecurePositionToBePromoutedView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _securePositionToBePromouted;

        /// <summary>
        /// If lastLeague is null the label keeps its previous text.
        /// </summary>
        public void SetData(ContestLeagueInfo leagueInfo, ContestLeagueInfo lastLeague)
        {
            if (lastLeague != null)
            {
                // The positions come from the previous league. Its name is looked up through a key
                // built from its ID, e.g. ID 3 gives "RVL_LEAGUE_3_CASE", and the current league's
                // name comes last.
                _securePositionToBePromouted.text = Localization.Format("RVL_SECURE_POSITIONS_TO_BE_PROMOTED", 
                                                                        lastLeague.PosToWinFrom, 
                                                                        lastLeague.PosToWinTo,
                                                                        Localization.Get(string.Format("RVL_LEAGUE_{0}_CASE", lastLeague.ID)),
                                                                        Localization.Get(leagueInfo.Name));
            }
        }
    }
}
