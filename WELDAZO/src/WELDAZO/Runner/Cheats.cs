/*
 * Static cheat and debug toggles for the runner, each fixed at false: every setter keeps no value
 * and Reset has nothing to clear.
 */
namespace WELDAZO.Runner
{
    using UnityEngine;

    public static class Cheats
    {
        /// <summary>
        /// Reads false in every case, and assignments have no effect.
        /// </summary>
        public static bool Invincibility {
            get {
                return false;
            }
            set {
            }
        }

        public static bool InfiniteScooter {
            get {
                return false;
            }
            set {
            }
        }

        public static bool DebugLanes {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public static bool DebugLevelGenerator {
            get {
                return false;
            }
            set {

            }
        }

        public static void Reset()
        {
        }
    }
}
