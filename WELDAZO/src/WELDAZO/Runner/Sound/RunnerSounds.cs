/*
 * Turns runner gameplay and menu events into sound requests on SoundDispatcher, mostly one-shot
 * clips and a few looped ones addressed by string keys. Coin pickups step through escalating clip
 * variants while they come in quick succession, and restart from the first variant after a pause
 * or once the sequence runs out. Footsteps loop by having each step clip pass PlayLoopedSteps back
 * as a callback, with _running gating the chain, while a delayed start through a coroutine is
 * cancelled by _isPlayStepsStopping. _onScooter switches StartRun and StopRun from footsteps to a
 * looped scooter drive sound, so SwitchScooter must be called whenever that mode changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Generic;
using UnityEngine;

namespace WELDAZO.Runner.Sound
{
    public class RunnerSounds : SoundsBase, IRunnerSounds
    {
        private const float CoinCollectTimeThreshold = 0.5f;
        private const float CoinMagnetCollectTimeThreshold = 0.04f;
        /// <summary>
        /// Enum names are converted once here, so every call reuses the same string key instead of
        /// formatting the enum again.
        /// </summary>
        private static readonly string RunnerSoundID_CoinsCounter = RunnerSoundID.CoinsCounter.ToString();
        private static readonly string RunnerSoundID_CoinsCounterStart = RunnerSoundID.CoinsCounterStart.ToString();
        private static readonly string RunnerSoundID_CoinsCounterEnd = RunnerSoundID.CoinsCounterEnd.ToString();
        private static readonly string RunnerSoundID_TrafficJam = RunnerSoundID.TrafficJam.ToString();

        /// <summary>
        /// Array order sets the escalation: the jump counter indexes it from 0 up to Length - 1, so
        /// entry 0 plays after a pause and entry 8 is the highest step.
        /// </summary>
        private static readonly Tuple<RunnerSoundID, string>[] _coinCollectJump = {
            Tuple.New(RunnerSoundID.CoinCollectJump1, RunnerSoundID.CoinCollectJump1.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectJump2, RunnerSoundID.CoinCollectJump2.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectJump3, RunnerSoundID.CoinCollectJump3.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectJump4, RunnerSoundID.CoinCollectJump4.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectJump5, RunnerSoundID.CoinCollectJump5.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectJump6, RunnerSoundID.CoinCollectJump6.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectJump7, RunnerSoundID.CoinCollectJump7.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectJump8, RunnerSoundID.CoinCollectJump8.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectJump9, RunnerSoundID.CoinCollectJump9.ToString()),
        };

        private static readonly Tuple<RunnerSoundID, string>[] _coinCollectMagnet = {
            Tuple.New(RunnerSoundID.CoinCollectMagnet1, RunnerSoundID.CoinCollectMagnet1.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectMagnet2, RunnerSoundID.CoinCollectMagnet2.ToString()),
            Tuple.New(RunnerSoundID.CoinCollectMagnet3, RunnerSoundID.CoinCollectMagnet3.ToString()),
        };

        private static readonly Tuple<RunnerSoundID, string>[] _runSounds = {
            Tuple.New(RunnerSoundID.Run1, RunnerSoundID.Run1.ToString()),
            Tuple.New(RunnerSoundID.Run2, RunnerSoundID.Run2.ToString()),
            Tuple.New(RunnerSoundID.Run3, RunnerSoundID.Run3.ToString()),
        };

        private const string trafikJamKey = "trafikJam";

        /// <summary>
        /// Per-pickup-type streak positions; each one resets to 0 when its time gap is exceeded or
        /// its sequence is exhausted.
        /// </summary>
        private int _coinCollectCounter;
        private int _coinJumpCollectCounter;
        private int _coinMagnetCollectCounter;

        /// <summary>
        /// Time.time values in seconds of the previous pickup, compared against the thresholds
        /// above to decide whether a streak continues.
        /// </summary>
        private float _lastCoinCollectedTimestamp;
        private float _lastJumpCoinCollectedTimestamp;
        private float _lastMagnetCollectedTimestamp;

        private bool _onScooter;
        private bool _running;
        private bool _isPlayStepsStopping;

        public void BaseMelody()
        {
            SoundDispatcher.StartBackground(RunnerSoundID.BaseMelody);
        }

        public void ButtonClick()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.Button);
        }

        public void CharacterChange()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.ChangeOf);
        }

        public void CoinCollect()
        {
            // Short-circuit matters here: after a gap longer than 0.5 s the counter is not
            // incremented, just reset. During a fast streak it runs 0 to 10, and the 11th quick
            // coin wraps it back to 0.
            if (Time.time - _lastCoinCollectedTimestamp > CoinCollectTimeThreshold || ++_coinCollectCounter > 10)
            {
                _coinCollectCounter = 0;
            }
            _lastCoinCollectedTimestamp = Time.time;

            RunnerSoundID sound;
            // Worked streak: counters 0-3 play CoinCollect1 (4 coins), 4-6 play CoinCollect2 (3
            // coins), and 7-10 play CoinCollect3 (4 coins), which gives an 11-coin cycle.
            if (_coinCollectCounter <= 3)
            {
                sound = RunnerSoundID.CoinCollect1;
            }
            else if (_coinCollectCounter <= 6)
            {
                sound = RunnerSoundID.CoinCollect2;
            }
            else
            {
                sound = RunnerSoundID.CoinCollect3;
            }

            SoundDispatcher.PlaySoundWithTag(sound);
        }

        public void CoinCollectJump()
        {
            // With 9 entries, the counter runs 0 to 8. The ninth quick jump pickup increments it
            // to 9, which is >= Length, so it resets to 0.
            if (Time.time - _lastJumpCoinCollectedTimestamp > CoinCollectTimeThreshold || ++_coinJumpCollectCounter >= _coinCollectJump.Length)
            {
                _coinJumpCollectCounter = 0;
            }
            var tuple = _coinCollectJump[_coinJumpCollectCounter];
            SoundDispatcher.PlaySoundWithTag(tuple.First, tuple.Second);
            // The regular coin timestamp is refreshed too, so a normal coin taken right after a
            // jump coin continues the regular streak instead of resetting it.
            _lastCoinCollectedTimestamp = _lastJumpCoinCollectedTimestamp = Time.time;
        }

        public void CoinCollectMagnet()
        {
            // Magnet pickups use a much tighter 0.04 s window and cycle through 3 variants, 0 to
            // 2.
            if (Time.time - _lastMagnetCollectedTimestamp > CoinMagnetCollectTimeThreshold || ++_coinMagnetCollectCounter >= _coinCollectMagnet.Length)
            {
                _coinMagnetCollectCounter = 0;
            }
            var tuple = _coinCollectMagnet[_coinMagnetCollectCounter];
            SoundDispatcher.PlaySoundWithTag(tuple.First, tuple.Second);
            _lastMagnetCollectedTimestamp = Time.time;
        }

        public void Crash(bool forward = false)
        {
            // The running or scooter loop is stopped before the crash clip, so steps do not keep
            // playing under it.
            StopRun();
            RunnerSoundID sound = forward ? RunnerSoundID.CrashForward : RunnerSoundID.CrashDown;
            SoundDispatcher.PlaySoundWithTag(sound);
        }

        public void EndBoost()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.EndBoost);
        }

        public void GetItem()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.GetItem);
        }

        public void Jump()
        {
            // Footsteps stay silent after this until StartRun is called again; StopSteps clears
            // _running, which lets StartRun pass its guard.
            StopSteps();
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.JumpSwipe);
        }

        public void Landing(bool crash)
        {
            if (crash)
            {
                SoundDispatcher.PlaySoundWithTag(RunnerSoundID.CrashDownEnd);
            }
            else if (!_onScooter)
            {
                SoundDispatcher.PlaySoundWithTag(RunnerSoundID.Landing);
            }
        }

        public void MissionComplete()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.MissionComplete);
        }

        public void OpenBag()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.OpenBox);
        }

        public void PlayCoinsCounterEnd()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.CoinsCounterEnd);
        }

        public void PlayCoinsCounterLoopOnce()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.CoinsCounter);
        }

        public void ScooterChange()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.TurnScooter);
        }

        public void Slide()
        {
            StopSteps();
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.Slide);
        }

        public void StartRun(float delay, MonoBehaviour coroutineCarrier)
        {
            // On the scooter, this only (re)starts the drive loop, and the delay and
            // coroutineCarrier are ignored.
            if (_onScooter)
            {
                PlayScooterDrive();
            }
            else if (!_running)
            {
                _running = true;

                // Unity's bool conversion treats a null or destroyed MonoBehaviour as false; in
                // that case steps start at once and the delay is ignored.
                if (!coroutineCarrier)
                {
                    PlayLoopedSteps();
                }
                else
                {
                    // The flag is cleared before waiting, so only a StopSteps call made during the
                    // delay can cancel this start.
                    _isPlayStepsStopping = false;
                    coroutineCarrier.StartCoroutine(StartPlayLoopStepsDelay(delay));
                }
            }
        }

        public void StopAllSounds()
        {
            SoundDispatcher.StopAllSounds();
        }

        public void StopCoinsCounter()
        {
            // Stops all three counter sounds; the loop is addressed by the same string key that
            // TotalScoreCoinsCounter used to start it.
            SoundDispatcher.StopSoundByTag(RunnerSoundID_CoinsCounterStart);
            SoundDispatcher.StopLoopedSound(RunnerSoundID_CoinsCounter);
            SoundDispatcher.StopSoundByTag(RunnerSoundID_CoinsCounterEnd);
        }

        public void StopRun()
        {
            if (_onScooter)
            {
                StopScooterDrive();
            }
            else
            {
                StopSteps();
            }
        }

        public void Stumble()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.Stumble);
        }

        public void Swipe()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.JumpSwipe);
        }

        public void SwitchScooter(bool enable)
        {
            _onScooter = enable;
            _running = !enable;
            if (_onScooter)
            {
                PlayScooterDrive();
            }
            else
            {
                StopScooterDrive();
            }
        }

        public void Toot()
        {
            SoundDispatcher.PlaySoundWithTag(RunnerSoundID.Toot);
        }

        public void TotalScoreCoinsCounter(bool start)
        {
            if (start)
            {
                // The string key is the handle for the loop, and StopLoopedSound must later be
                // given the same key.
                SoundDispatcher.PlayLoopedSound(RunnerSoundID_CoinsCounter, RunnerSoundID.CoinsCounter);
            }
            else
            {
                SoundDispatcher.StopLoopedSound(RunnerSoundID_CoinsCounter);
            }
        }

        private void PlayLoopedSteps()
        {
            // This check ends the self-rescheduling chain once StopSteps or a mode change has
            // cleared _running.
            if (!_running) { return; }
            // Random.Range with int arguments excludes the upper bound, so the index is 0, 1 or 2.
            var tuple = _runSounds[UnityEngine.Random.Range(0, _runSounds.Length)];
            // Passing this method as a callback makes the dispatcher come back here to pick
            // another random step clip.
            SoundDispatcher.PlaySoundWithTag(tuple.First, tuple.Second, PlayLoopedSteps);
        }

        private void PlayScooterDrive()
        {
            // The literal "ScooterDrive" key must match the one used in StopScooterDrive.
            SoundDispatcher.PlayLoopedSound("ScooterDrive", RunnerSoundID.ScooterDriving);
        }

        private void StopScooterDrive()
        {
            SoundDispatcher.StopLoopedSound("ScooterDrive");
        }

        private void StopSteps()
        {
            _running = false;
            _isPlayStepsStopping = true;
            int length = _runSounds.Length;
            // Each run variant's tag is stopped, because the randomly chosen clip that is playing
            // is not tracked.
            for (int i = 0; i < length; i++)
            {
                SoundDispatcher.StopSoundByTag(_runSounds[i].Second);
            }
        }

        private IEnumerator StartPlayLoopStepsDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            // PlayLoopedSteps also checks _running; this flag additionally covers a stop that
            // happened during the wait.
            if (!_isPlayStepsStopping)
            {
                PlayLoopedSteps();
            }
        }

        public void StartTraficJam()
        {
            SoundDispatcher.PlayLoopedSound(RunnerSoundID_TrafficJam, RunnerSoundID.TrafficJam, false, 1f, 2f);
        }

        public void StopTraficJam()
        {
            SoundDispatcher.StopLoopedSound(RunnerSoundID_TrafficJam, true);
        }

        #region IRunnerSounds implementation

        /// <summary>
        /// Explicit interface members that forward to the SoundsBase mute property and event.
        /// </summary>
        bool IRunnerSounds.SoundMuted { get => SoundMuted; set => SoundMuted = value; }

        event Action<SoundsBase, bool> IRunnerSounds.MuteChanged
        {
            add { MuteChanged += value; }
            remove { MuteChanged -= value; }
        }

        #endregion
    }
}
