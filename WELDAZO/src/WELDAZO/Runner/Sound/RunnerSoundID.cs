/*
 * Identifiers for the sounds the dispatcher plays; Undefined is the zero default value.
 */
namespace WELDAZO.Runner.Sound
{
  public enum RunnerSoundID
  {
    Undefined,

    //Masters
    BaseMelody,
    LoadMelody,
    HiScoreMelody,

    Toot,
    GetItem,
    EndBoost,
    MissionComplete,
    Rebirth,
    Stumble,
    JumpSwipe,
    Landing,
    Slide,
    FullScale,
    HitPeople,
    CarMove,
    BusMove,
    PeopleMove,
    TrafficJam,
    Park,
    Crowd,
    People,
    Cat,
    Dog,
    OpenBox,
    Button,
    HitBall,
    TurnScooter,
    ChangeOf,
    /// <summary>
    /// Numbered families are consecutive values: CoinCollect1 is 29, CoinCollectJump1 is 32 and
    /// CoinCollectJump9 is 40, so adding a member anywhere before them shifts every later value.
    /// </summary>
    CoinCollect1,
    CoinCollect2,
    CoinCollect3,
    CoinCollectJump1,
    CoinCollectJump2,
    CoinCollectJump3,
    CoinCollectJump4,
    CoinCollectJump5,
    CoinCollectJump6,
    CoinCollectJump7,
    CoinCollectJump8,
    CoinCollectJump9,
    CoinCollectMagnet1,
    CoinCollectMagnet2,
    CoinCollectMagnet3,
    CrashDown,
    CrashDownEnd,
    CrashForward,
    Run1,
    Run2,
    Run3,
    CoinsCounterStart,
    CoinsCounter,
    CoinsCounterEnd,
    HitBall1,
    HitBall2,
    HitBall3,
    HitBall4,
    HitBall5,
    City1,
    ScooterDriving,
  }
}
