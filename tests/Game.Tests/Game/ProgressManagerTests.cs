/*
 * Tests ProgressManager by dispatching batches of ProgressParams (action, object name, count) on
 * one shared ProgressSignal and checking quest progress, the QuestCompleted and MissionCompleted
 * events, rank switching and progress kept across a save. NewProgressManager builds each manager
 * from the shipped config: first the power-up settings, then Configure, LoadData and Init in that
 * order. xUnit creates a new class instance for each test, so each test gets its own signal and
 * config. The restart test builds a second manager, which reads back through LoadData what the
 * first saved with SaveData.
 */
using System.Linq;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using Xunit;

namespace Game.Tests.Game
{
    /// <summary>
    /// Joins the xUnit collection that the other engine-backed test classes use, so these tests do
    /// not run in parallel with them.
    /// </summary>
    [Collection("Unity player")]
    public class ProgressManagerTests
    {
        /// <summary>
        /// Every manager built by NewProgressManager in a test is handed this same signal, so the
        /// test's Dispatch calls reach it.
        /// </summary>
        private readonly ProgressSignal _progressSignal = new ProgressSignal();
        private readonly RunnerConfig _config = GameWorld.LoadConfig();

        private ProgressManager NewProgressManager()
        {
            var powerUps = new PowerUpsSettings();
            powerUps.Configure(_config.GetTable<PowerUpsConfigTable>(), _config.GetTable<PowerUpsImprovesConfigTable>(),
                _config.GetTable<PowerUpsHudConfigTable>());
            var progress = new ProgressManager
            {
                PowerUpsSettings = powerUps,
                GameState = GameWorld.NewGameState(),
                ProgressSignal = _progressSignal,
                StatsSender = new StatsSender()
            };
            // Configure comes before LoadData and Init. LoadData reads what an earlier SaveData
            // wrote, and Quest_progress_is_kept_over_a_restart relies on that.
            progress.Configure(_config.GetTable<RankConfigTable>(), _config.GetTable<QuestsConfigTable>());
            progress.LoadData();
            progress.Init();
            return progress;
        }

        private Quest QuestOf(ProgressManager progress, GameAction action)
        {
            // The match is on equality, so a quest whose ActionMask combines several actions is
            // not picked. First throws if no current quest has exactly this mask.
            return progress.CurrentQuests.First(q => q.QuestInfo.ActionMask == action);
        }

        [Fact]
        public void A_quest_counts_its_actions_down_and_completes()
        {
            var progress = NewProgressManager();
            var quest = QuestOf(progress, GameAction.Collect);
            int completed = 0;
            // The handler keeps the id the event passes. It stays 0 if the event never fires.
            progress.QuestCompleted += id => completed = id;

            // StartCount - 1 leaves one action still needed, so with a StartCount of 10, nine
            // counted leaves the quest open and the next count of 1 completes it.
            _progressSignal.Dispatch(new[] { new ProgressParams(GameAction.Collect, "Coin(Clone)", quest.QuestInfo.StartCount - 1) });
            Assert.False(quest.Accomplished);
            _progressSignal.Dispatch(new[] { new ProgressParams(GameAction.Collect, "Coin(Clone)", 1) });

            Assert.True(quest.Accomplished);
            Assert.Equal(quest.ID, completed);
        }

        [Fact]
        public void A_one_run_quest_starts_again_with_the_next_run()
        {
            var progress = NewProgressManager();
            var quest = progress.CurrentQuests.First(q => q.QuestInfo.InOneRun);

            // A single action with a count of 1 moves the one-run quest to progress 1, and
            // ResetOnOneRunQuests brings it back to 0.
            _progressSignal.Dispatch(new[] { new ProgressParams(quest.QuestInfo.ActionMask, "Player", 1) });
            Assert.Equal(1, quest.QuestInfo.Progress);
            progress.ResetOnOneRunQuests();

            Assert.Equal(0, quest.QuestInfo.Progress);
        }

        [Fact]
        public void Quest_progress_is_kept_over_a_restart()
        {
            var progress = NewProgressManager();
            var questId = QuestOf(progress, GameAction.Collect).ID;
            // Three coins are counted and saved. The restarted manager must show progress 3 for
            // the same quest id.
            _progressSignal.Dispatch(new[] { new ProgressParams(GameAction.Collect, "Coin(Clone)", 3) });
            progress.SaveData();

            var restarted = NewProgressManager();

            Assert.Equal(3, restarted.CurrentQuests.First(q => q.ID == questId).QuestInfo.Progress);
        }

        [Fact]
        public void Finishing_every_quest_of_the_rank_moves_to_the_next_rank()
        {
            var progress = NewProgressManager();
            int missionScore = 0;
            progress.MissionCompleted += score => missionScore = score;
            var firstQuests = progress.CurrentQuestIds;

            foreach (var id in firstQuests)
            {
                // Each quest of the first rank is accomplished directly, without dispatching any
                // actions.
                progress.AccomplishQuest(id, false);
            }

            Assert.True(progress.TryToSwitchToNextRank());
            Assert.Equal(2, progress.CurrentRank);
            // The mission score expected is the multiplier of the rank table's second row (index
            // 1), the row for rank 2.
            Assert.Equal(_config.GetTable<RankConfigTable>().Ranks[1].multiplier, missionScore);
            Assert.Equal(1, progress.GetPowerupGrade(PowerupType.StaticScoreBoost, ImprovementTarget.Force));
            Assert.DoesNotContain(progress.CurrentQuests, q => q.Accomplished);
        }

        [Fact]
        public void A_quest_counts_only_the_pickups_its_name_pattern_names()
        {
            var progress = NewProgressManager();
            // Setting CurrentRank directly gives that rank's quests. Single then requires exactly
            // one of them to match "Gloves" but not "Coin".
            progress.CurrentRank = 2;
            var powerUp = progress.CurrentQuests.Single(q => q.QuestInfo.NameMask.Match("Gloves") && !q.QuestInfo.NameMask.Match("Coin"));

            // Five coins leave the gloves quest open, and one "Gloves" pickup then accomplishes
            // it.
            _progressSignal.Dispatch(new[] { new ProgressParams(GameAction.Collect, "Coin(Clone)", 5) });
            Assert.False(powerUp.Accomplished);
            _progressSignal.Dispatch(new[] { new ProgressParams(GameAction.Collect, "Gloves", 1) });

            Assert.True(powerUp.Accomplished);
        }

        [Fact]
        public void A_crash_starts_a_no_crash_quest_again_and_it_counts_nothing_until_the_next_run()
        {
            var progress = NewProgressManager();
            // Rank 3 is expected to hold exactly one WithoutCrash quest.
            progress.CurrentRank = 3;
            var noCrash = progress.CurrentQuests.Single(q => q.QuestInfo.WithoutCrash);
            var jump = new[] { new ProgressParams(noCrash.QuestInfo.ActionMask, "Player", 1) };
            // Progress goes 1 after this first dispatch, then 0 once HasCrashes is set, even
            // though another dispatch follows. It goes back to 1 only after HasCrashes is cleared.
            _progressSignal.Dispatch(jump);

            progress.HasCrashes = true;
            _progressSignal.Dispatch(jump);
            Assert.Equal(0, noCrash.QuestInfo.Progress);
            progress.HasCrashes = false;
            _progressSignal.Dispatch(jump);

            Assert.Equal(1, noCrash.QuestInfo.Progress);
        }
    }
}
