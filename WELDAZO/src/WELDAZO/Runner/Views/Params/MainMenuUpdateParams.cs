/*
 * Values used to refresh the main menu: counts, best score, tutorial state, the day-event bonus
 * and the time reward.
 */
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Views.Params
{
    public class MainMenuUpdateParams
    {
        public int Score;
        public int Toots;
        public int Scooters;
        public int Medals;
        public int ElletraLogos;
        public int Shelds;
        public bool TutorialFinished;
        public int BestScore;

        public DayEventBonus DayEventBonus;

        public TimeReward TimeReward;
    }
}
