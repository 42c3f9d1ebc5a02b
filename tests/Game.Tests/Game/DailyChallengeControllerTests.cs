/*
 * Drives DailyChallengeController over the shipped daily challenge table with a clock the test
 * moves. Init receives a delegate that reads _now. NextDays advances _now and then asks the
 * controller to rotate the dailies. Picking up every letter of the current word in order completes
 * the day's challenge.
 */
using System;
using Game.Tests.Social;
using WELDAZO.Runner.Controllers.DailyChallenge;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using Xunit;

namespace Game.Tests.Game
{
    [Collection("Unity player")]
    public class DailyChallengeControllerTests
    {
        private readonly DailyChallengeModel _model = new DailyChallengeModel();
        private readonly DailyChallengeController _controller;
        /// <summary>
        /// The test's clock. It is mutable so NextDays can move it.
        /// </summary>
        private DateTime _now = new DateTime(2026, 3, 2, 10, 0, 0);

        public DailyChallengeControllerTests()
        {
            _model.Configure(GameWorld.LoadConfig().GetTable<DailyChallengeConfigTable>());
            _model.LoadData();
            _controller = new DailyChallengeController
            {
                Model = _model,
                Inventory = new Inventory(),
                StatsSender = new StatsSender(),
                StateChangedSignal = new DailyChallengeStateChangedSignal(),
                ObjectsUpdatedSignal = new DailyChallengeObjectsUpdatedSignal()
            };
            // Passing a function rather than a value lets the controller see every later change to
            // _now.
            _controller.Init(() => _now);
        }

        private void SpellTheWord()
        {
            foreach (var letter in _model.CurrentWord)
            {
                // Letters are picked up in word order, which is the only order that counts.
                _controller.ProcessPickup(letter);
            }
        }

        private void NextDays(int days)
        {
            _now = _now.AddDays(days);
            _controller.TryToRotateDailies();
        }

        [Fact]
        public void Only_the_next_letter_of_the_word_counts()
        {
            // The letter at index 1 is picked before the first letter, so no progress is made.
            _controller.ProcessPickup(_model.CurrentWord[1]);

            Assert.Equal(0, _model.DailyProgress);
        }

        [Fact]
        public void Completed_consecutive_days_make_a_streak()
        {
            SpellTheWord();
            // The next day starts uncompleted; completing it as well gives a streak of 2.
            NextDays(1);
            Assert.False(_controller.GetDailyChallengeInfo().IsCompleted);
            SpellTheWord();

            Assert.Equal(2, _model.ConsecutiveDaysCount);
        }

        [Fact]
        public void A_missed_day_ends_the_streak()
        {
            SpellTheWord();
            // Moving two days skips one, so both the streak and the day's progress drop to 0.
            NextDays(2);

            Assert.Equal(0, _model.ConsecutiveDaysCount);
            Assert.Equal(0, _controller.GetDailyChallengeInfo().Progress);
        }

        [Fact]
        public void A_day_saved_under_one_region_is_read_under_another()
        {
            // The day is rotated under one region's settings, then reloaded under another
            // region's; the saved data must give back the same word.
            using (SocialGame.Region("en-US"))
            {
                NextDays(23);
            }
            var word = _model.CurrentWordID;
            using (SocialGame.Region("en-GB"))
            {
                _model.LoadData();
            }

            Assert.Equal(word, _model.CurrentWordID);
        }
    }
}
