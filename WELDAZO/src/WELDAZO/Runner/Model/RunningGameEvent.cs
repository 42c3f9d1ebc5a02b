/*
 * Extends GameEvent with in-run context: whether shielded, the lane, whole seconds since the run
 * started, and the active power-ups as one string. All values are fixed at construction, and
 * ToString lists the base and added fields together.
 */
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model
{
    public class RunningGameEvent : GameEvent
    {
        public RunningGameEvent(GameAction action, bool isShielded, string objectName, int count,
            Lane lane, int secondsFromStart, string activePowerups) : base(action, objectName, count)
        {
            ActivePowerups = activePowerups;
            IsShielded = isShielded;
            Lane = lane;
            Seconds = secondsFromStart;
        }

        public string ActivePowerups { get; private set; }
        public bool IsShielded { get; private set; }
        public Lane Lane { get; private set; }
        public int Seconds { get; private set; }

        /// <summary>
        /// Replaces the base format entirely, so the text starts with RunningGameAction instead of
        /// BaseGameAction.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "RunningGameAction: '{0}', IsShielded:'{1}', ObjectName:'{2}', Count:'{3}', Lane:'{4}', Seconds:'{5}', PowerUps:'{6}'",
                GameAction, IsShielded, ObjectName, Count, Lane, Seconds, ActivePowerups);
        }
    }
}
