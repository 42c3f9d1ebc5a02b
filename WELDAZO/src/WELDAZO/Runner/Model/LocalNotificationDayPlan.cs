/*
 * Maps a time of day to the list of notification configs at that time. The removal helpers drop a
 * time slot once its list becomes empty. Time 0 is the base class's default key and is kept apart
 * from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Config;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Model {
    public class LocalNotificationDayPlan : LocalNotificationPlanBase<int, List<LocalNotificationsConfigTable.NotificationConfig>> {
        public LocalNotificationDayPlan() {
        }

        /// <summary>
        /// Key 0 equals default(int), so it goes to the base class's separate default slot.
        /// </summary>
        protected override  bool Equals(int first, int second) {
            return first == second;
        }

        public void Remove(LocalNotificationsConfigTable.NotificationConfig noteConfig, bool withSameKey, bool withSameTime) {
            // The keys are copied with ToArray because Remove(timeOfDay) changes the plan while
            // the loop runs.
            foreach( int timeOfDay in this.ToArray() )  {
                List<LocalNotificationsConfigTable.NotificationConfig> configs = this[timeOfDay];
                if (withSameKey) {
                    configs.RemoveAll(n => n.key == noteConfig.key);
                }
                if (withSameTime) {
                    // This matches configs that share the same timeIndexes object, not ones with
                    // equal contents.
                    configs.RemoveAll(n => ReferenceEquals(n.timeIndexes, noteConfig.timeIndexes));
                }
                // For example, if a slot holds [a, b] and both share noteConfig's key, the list
                // empties and the whole slot is removed.
                if (configs.Count == 0) {
                    Remove(timeOfDay);
                }
            }
        }

        public void RemoveAll(Predicate<LocalNotificationsConfigTable.NotificationConfig> predicate) {
            foreach( int timeOfDay in this.ToArray()) {
                // This is the same pruning as Remove, but the match comes from the caller's
                // predicate.
                this[timeOfDay].RemoveAll(predicate);
                if(this[timeOfDay].Count == 0) {
                    Remove(timeOfDay);
                }
            }
        }
    }
}
