/*
 * Data handed to the game-over popup: run and player totals, high score, contest info, flags and
 * the character object.
 */
using WELDAZO.Runner.Model.Contests;
using UnityEngine;

namespace WELDAZO.Runner.Views.Params
{
    public class GameOverPopupUpdateParams
    {
        public int TotalScore;
        public int PlayerCoins;
        public int PlayerToots;
        public int PlayerScore;
        public int RunScore;
        public int RunCoins;
        public int RunContestItems;
        public bool ShowContestInfo;
        public GameObject Character;

        /// <summary>
        /// Internal, so only code in the same assembly can set the contest info.
        /// </summary>
        internal ContestInfo ContestInfo;

        public int HighScore;
        public bool HasDoubleCoiner;

        public bool VideoBannerAvailable;

        public bool EarnCoinsMarkEnabled;

        /// <summary>
        /// Builds a debug string that starts with the base ToString, which for this class is its
        /// type name, then lists the score and coin fields, HighScore and HasDoubleCoiner.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "{0}" +
                " TotalScore: {1}, "+
                "PlayerCoins: {2}, "+
                "PlayerToots: {3}, "+
                "PlayerScore: {4}, "+
                "RunScore: {5}, "+
                "RunCoins: {6}, "+
                "HighScore: {7}, "+
                "HasDoubleCoiner: {8}",
                base.ToString(),
                TotalScore,
                PlayerCoins,
                PlayerToots,
                PlayerScore,
                RunScore,
                RunCoins,
                HighScore,
                HasDoubleCoiner,
                VideoBannerAvailable);
        }
    }
}
