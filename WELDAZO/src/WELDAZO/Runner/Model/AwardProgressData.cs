/*
 * Holds one award's progress state as plain public fields and can produce an independent duplicate
 * of it.
 */
namespace WELDAZO.Runner.Model
{
    public class AwardProgressData
    {
        public bool IsFullCompleted;
        public float MaxProgressCounter;
        public float ProgressCounter;
        public int UnlockedRewardLevel;
        public bool Shared;
        public int RecievedLevel;

        /// <summary>
        /// Copies all six fields, which are all value types, so later edits to the copy never
        /// change the original.
        /// </summary>
        public AwardProgressData Copy()
        {
            return new AwardProgressData
            {
                MaxProgressCounter = MaxProgressCounter,
                RecievedLevel = RecievedLevel,
                UnlockedRewardLevel = UnlockedRewardLevel,
                ProgressCounter = ProgressCounter,
                IsFullCompleted = IsFullCompleted,
                Shared = Shared
            };
        }
    }
}
