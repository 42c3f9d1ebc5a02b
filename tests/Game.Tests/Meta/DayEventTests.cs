using System;
using System.IO;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using Xunit;

namespace Game.Tests.Meta
{
    public class DayEventTests
    {
        private static DayEventConfigTable.Entry Event(DayOfWeek day, double startHour, double hours, DayEventBonusType type)
        {
            return new DayEventConfigTable.Entry
            {
                day = day,
                startOffset = TimeSpan.FromHours(startHour),
                duration = TimeSpan.FromHours(hours),
                clamp = true,
                type = type,
                rate = 2
            };
        }

        private static DayEventBonusType At(DayEventWeekPlan plan, DayOfWeek day, double hour)
        {
            return plan[DayEventController.GetWeekTime(day, TimeSpan.FromHours(hour))].First;
        }

        /// <summary>
        /// An event is cut at its day's midnight (clamped), and the time between two events, as
        /// from the last one of the week round to the first, has none.
        /// </summary>
        [Fact]
        public void The_week_plan_gives_each_event_its_hours_and_none_between_them()
        {
            var plan = new DayEventWeekPlan(new[]
            {
                Event(DayOfWeek.Monday, 22, 4, DayEventBonusType.MisteryBoxDropRateMultplier),
                Event(DayOfWeek.Tuesday, 10, 2, DayEventBonusType.DoubleJackpot)
            });

            Assert.Equal(DayEventBonusType.MisteryBoxDropRateMultplier, At(plan, DayOfWeek.Monday, 23));
            Assert.Equal(DayEventBonusType.None, At(plan, DayOfWeek.Tuesday, 1));
            Assert.Equal(DayEventBonusType.DoubleJackpot, At(plan, DayOfWeek.Tuesday, 11));
            Assert.Equal(DayEventBonusType.None, At(plan, DayOfWeek.Tuesday, 13));
            Assert.Equal(DayEventBonusType.None, At(plan, DayOfWeek.Sunday, 5));
        }

        /// <summary>
        /// The shipped plan: the entry the controller takes as next (GetNext, which matches type
        /// and rate), from which it counts the time left, starts the next day, on every day.
        /// </summary>
        [Fact]
        public void In_the_shipped_plan_each_day_s_event_is_followed_by_the_next_day_s()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "Config", "Generated", "DayEvents.TimeConfig.csv.txt");
            var table = new RunnerConfig().LoadTable<DayEventConfigTable>(new StreamReader(path));
            table.Process();
            var plan = new DayEventWeekPlan(table.Entries);

            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                var bonus = plan[DayEventController.GetWeekTime(day, TimeSpan.FromHours(10))];
                Assert.Equal(TimeSpan.FromDays(((int)day + 1) % 7), plan.GetNext(bonus).Third);
            }
        }
    }
}
