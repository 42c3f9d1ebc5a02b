/*
 * Tracks how much of a power-up's duration remains, either counted down by deltas or recomputed
 * from an absolute value.
 */
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model
{
    public class PowerupTimer
    {
        public PowerupType Type { get; private set; }

        public float Left
        {
            get
            {
                // The remaining fraction starts at 1. With to = 10 and 4 remaining, it is 0.4.
                return _remains/_to;
            }
        }

        private float _remains;

        private readonly PowerupLifeTime _lifeTime;

        private readonly float _to;
        private readonly float _from;

        public PowerupTimer(PowerupType powerup, PowerupLifeTime lifeTime, float from, float to)
        {
            Type = powerup;

            _lifeTime = lifeTime;
            _to = to;
            _from = from;
            _remains = to;
        }

        public bool DecreaseByDelta(float delta)
        {
            // DuringRun and HeadStart timers never expire by time, and their remaining time stays
            // unchanged.
            if (_lifeTime == PowerupLifeTime.DuringRun || _lifeTime == PowerupLifeTime.HeadStart)
            {
                return false;
            }

            _remains -= delta;

            return _remains <= 0;
        }

        public bool DecreaseByVal(float val)
        {
            // Ignores the lifetime. With from = 100 and to = 50, val = 120 leaves 30, and val =
            // 150 reaches 0 and reports expiry.
            _remains = _to + _from - val ;

            return _remains <= 0;
        }
    }
}
