/*
 * Middle level of the plan: maps a nullable day of week to that day's plan, with a null day as the
 * default key. Removing a config goes to its day, removes by key only, and drops the day once its
 * plan is empty.
 */
using System;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Config;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Model {
    public class LocalNotificationWeekPlan : LocalNotificationPlanBase<DayOfWeek?, LocalNotificationDayPlan> {
        public LocalNotificationWeekPlan() {
        }

        /// <summary>
        /// Uses the same null-aware comparison as the week level, so a null day uses the default
        /// slot.
        /// </summary>
        protected override bool Equals(DayOfWeek? first, DayOfWeek? second) {
            if (first.HasValue ^ second.HasValue) {
                return false;
            }

            if (!first.HasValue) {
                return true;
            }

            if (first.Value == second.Value) {
                return true;
            }

            return false;
        }

        public void Remove(LocalNotificationsConfigTable.NotificationConfig noteConfig) {
            LocalNotificationDayPlan dayPlan = this[noteConfig.day];
            // withSameKey true and withSameTime false removes every config with this key on that
            // day, across all times of day.
            dayPlan.Remove(noteConfig, true, false);
            // Count() enumerates the day plan's keys, including time 0 when it is set.
            if (dayPlan.Count() == 0) {
                Remove(noteConfig.day);
            }
        }

        public void RemoveAll(Predicate<LocalNotificationsConfigTable.NotificationConfig> predicate) {
            // Snapshotting the keys keeps Remove(day) from breaking the loop.
            foreach( DayOfWeek? day in this.ToArray()) {
                this[day].RemoveAll(predicate);
                if(this[day].Count() == 0 ) {
                    Remove(day);
                }
            }
        }
    }
}
