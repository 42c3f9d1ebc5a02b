/*
 * Turns raw player moves into level-level events. Init subscribes Execute to the injected position
 * signal. Each old/new pair is converted to level positions, and only a real change of level
 * position leads to segment lookups and stats. The segment-entered signal and the enter, leave and
 * setting stats go out only when the player reaches a different, non-null segment. All injected
 * properties must be set before Init runs.
 */
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Level;
using WELDAZO.Runner.Stats;
using UnityEngine;
using WELDAZO.Runner.Signals;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Commands {
    public class PlayerPositionChangedController {
        
        public PlayerPositionChangedController() {
           
        }
        
        [Inject]
        public ILevelModel LevelModel {
            private get;
            set;
        }
        
        [Inject]
        public LevelSegmentEnteredSignal LevelSegmentEnteredSignal {
            private get;
            set;
        }
        
        [Inject]
        public StatsSender StatsSender {
            private get;
            set;
        }
        [Inject]
        public PlayerPositionChangedSignal ChangedSignal 
        {
            private get;
            set;
        }
        
        public void Init()
        {
            // ChangedSignal must already be injected here; Init does nothing else, so until it
            // runs no position changes are handled.
            ChangedSignal.AddListener(Execute);
        }

        private void Execute(Tuple<UnityEngine.Vector3, UnityEngine.Vector3> oldAndNewPositions)
        {
            Position oldPos = oldAndNewPositions.First.ToLevelPosition();
            Position newPos = oldAndNewPositions.Second.ToLevelPosition();
            // Moves that convert to the same level position send nothing at all, not even the
            // position stat.
            if (oldPos != newPos)
            {
           
                Segment oldSegment = LevelModel.FindSegmentAt(oldPos);
                Segment enteredSegment = LevelModel.FindSegmentAt(newPos);
         
                StatsSender.OnPlayerPosChanged(newPos);
                // A different segment is told apart by reference. Moving into a null segment sends
                // no signal and no leave stat, so a leave is only reported together with entering
                // a new segment.
                if (!ReferenceEquals(enteredSegment, oldSegment) && enteredSegment != null)
                {
                    LevelSegmentEnteredSignal.Dispatch(enteredSegment);
                    StatsSender.OnPlayerEnteredSegment(enteredSegment);
                    if (oldSegment != null)
                    {
                        StatsSender.OnPlayerLeftSegment(oldSegment, "ok");
                    }
                    // The first segment ever entered, with no old segment, never counts as a
                    // setting change.
                    if ((oldSegment != null) && (enteredSegment.Template.SettingName != oldSegment.Template.SettingName))
                    {
                        StatsSender.OnSettingChanged(enteredSegment.Template.SettingName);
                    }
                }
                
               
            }
        }
    }
}
