/*
 * Top level of a three-level plan: week keys map to week plans, which map days to day plans.
 * Removal walks down through the config's week and day and drops empty levels on the way back. A
 * null week is the default key.
 */
using System;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Config;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Model {
    public class LocalNotificationPlan : LocalNotificationPlanBase<byte?, LocalNotificationWeekPlan> {
        public LocalNotificationPlan() {
        }

        /// <summary>
        /// Null equals null, and null never equals a value. Otherwise the byte values are compared,
        /// so a null week lands in the base class's default slot.
        /// </summary>
        protected override bool Equals(byte? first, byte? second) {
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
            // The indexer returns null for an absent week, so a week plan for noteConfig.week is
            // expected to exist.
            LocalNotificationWeekPlan weekPlan = this[noteConfig.week];
            weekPlan.Remove(noteConfig);
            if (weekPlan.Count() == 0) {
                Remove(noteConfig.week);
            }
        }

        public void RemoveAll(Predicate<LocalNotificationsConfigTable.NotificationConfig> predicate) {
            // The keys are snapshot first because empty weeks are removed during the loop.
            foreach( byte? week in this.ToArray()) {
                this[week].RemoveAll(predicate);
                if(this[week].Count() == 0) {
                    Remove(week);
                }
            }
        }
    }
}
