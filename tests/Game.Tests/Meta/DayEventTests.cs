using System;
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
    }
}
