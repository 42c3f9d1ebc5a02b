/*
 * Holds the runner's shared constants: grid and placement sizes, volumes, physics layer masks, tag
 * and trigger names, localization keys, and a few settings such as regions and a timeout.
 * Everything is a compile-time const except the Regions array and the nested Scene enum.
 */
using UnityEngine;

namespace WELDAZO.Runner
{
    /// <summary>
    /// Because these are const, their values are copied into each calling assembly at compile time;
    /// an assembly built against an older value keeps it until it is rebuilt.
    /// </summary>
    public class Consts
    {
        /// <summary>
        /// Cell width and cell length differ (0.2 versus 0.3), so the two must not be swapped.
        /// </summary>
        public const float GridCellWidth = 0.2f;
        public const float GridCellLength = 0.3f;
        /// <summary>
        /// The transition lengths are ints, unlike the float sizes above; the checkpoint variant is
        /// 12 larger (42 versus 30).
        /// </summary>
        public const int TransitionCellLength = 30;
        public const int TransitionCheckpointCellLength = 42;

        public const float CoinGroundOffset = 0.08f;
        public const float BottomSearchDistance = 2f;
        public const float PowerUpGroundOffset = 0.05f;
        public const float PowerUpObstacleOffset = 0.02f;
        /// <summary>
        /// The quiet ambient volume of 0.1 is a third of the normal 0.3.
        /// </summary>
        public const float AmbientVolume = 0.3f;
        public const float QuietAmbientVolume = 0.1f;

        /// <summary>
        /// Each base mask is a single bit (512, 1024, 4096, 8192), so the combined masks below are
        /// plain unions: triggers 8192|1024 = 9216, collisions 4096|512 = 4608, players 512|1024 =
        /// 1536.
        /// </summary>
        public const int PlayerCollisionLayerMask = 512;
        public const int PlayerTriggerLayerMask = 1024;
        public const int WorldCollisionLayerMask = 4096;
        public const int WorldTriggerLayerMask = 8192;
        public const int TriggersLayersMask = WorldTriggerLayerMask | PlayerTriggerLayerMask;
        public const int CollisionsLayersMask = WorldCollisionLayerMask | PlayerCollisionLayerMask;
        public const int PlayersLayersMask = PlayerCollisionLayerMask | PlayerTriggerLayerMask;
        public const int PlacingCellsCount = 6;

        /// <summary>
        /// Tag and name strings are matched by their text, so editing a value changes what it
        /// matches, while renaming the field does not.
        /// </summary>
        public const string CoinTag = "Coin";
        public const string BootsTag = "Boots";
        public const string JumpTag = "Jump";
        public const string GlovesTag = "Gloves";
        public const string CupTag = "Cup";
        public const string WhistleTag = "Whistle";
        public const string BagTag = "Bag";
        public const string ShieldTag = "Shield";
        public const string DailyChallengeTag = "DailyChallenge";
        public const string TunnelCollisionTag = "TunnelCollision";
        public const string RestrictedLaneTag = "RestrictedLane";
        public const string ContestTag = "Contest";
        public const string StumbleTag = "Stumble";
        public const string PlayerTag = "Player";
        public const string TriggerTag = "Trigger";

        public const string ScooterEndTrigger = "ScooterEnd";
        public const string ScooterTrigger = "ScooterTrigger";
        public const string ScooterSettingName = "Scooter";

        public const string CheckPointSegmentName = "ContestCheckPoint";
        public const string CheckPointSegmentSuffix = "_CP";
        public const string ContestCheckPointTriggerTag = "ContestTrigger";

        public const string PropTag = "Prop";
        public const string GroundTag = "Ground";
        public const string MissionSlideUnderTag = "MissionSlideUnder";
        public const string MissionJumpOverTag = "MissionJumpOver";
        public const string EventTriggerTag = "EventTrigger";
        public const string StatsTriggerTag = "StatsTrigger";
        public const string SkipOverTag = "CanSkipOver";
        public const string CeilingTriggerTag = "Ceiling";
        public const string ResourceCharacterParts = "BodyParts";

        /// <summary>
        /// The money panel values differ from the field names (MoneyPanelToots holds "KeysCount"),
        /// so search by value when tracing their use.
        /// </summary>
        public const string MoneyPanelCoins = "CoinsCount";
        public const string MoneyPanelToots = "KeysCount";

        /// <summary>
        /// From here on the localization keys are lookup strings only; this class does not resolve
        /// them to text.
        /// </summary>
        public const string Rank = "PlayerRank";
        public const string MissionLocalizationID = "MISSION";
        public const string MissionLocalizationLeft = "MISSION_PROGRESS";
        public const string MissionSetNumberText = "MISSION_SET";
        public const string MissionMoreText = "MISSIONS_MORE";
        public const string RankLocalizationID = "RANK";
        public const string NextRankLocalizationID = "NEXT_RANK";
        public const string ReachedNewLevelLocalizationID = "NEW_LEVEL_REACHED";
        public const string MissionCompleteLocalizationID = "MISSION_COMPLETED";
        public const string Duration = "DURATION";
        public const string Seconds = "SECONDS";
        public const string DateDayShortKey = "DATE_DAY_SHORT";

        public const string DayEventLeftTimeDaysLocKey = "DAYEVENT_DAYS_SHORT";
        public const string DayEventLefTimeHoursLocKey = "DAYEVENT_HOURS_SHORT";
        public const string DayEventLeftTimeMinutesLocKey = "DAYEVENT_MINUTES_SHORT";
        public const string DayEventLeftTimeSecondsLocKey = "DAYEVENT_SECONDS_SHORT";

        public const string ContestLeagueTimeLeft = "RVL_LEAGUE_TIME_LEFT";
        public const string ContestLeagueBarTimeLeft = "RVL_LEAGUEBAR_TIME_LEFT";
        public const string ContestLeagueFinished_1 = "RVL_FINISHED_1";
        public const string ContestLeagueFinished_2 = "RVL_FINISHED_2";
        public const string ContestLeagueFinished_3 = "RVL_FINISHED_3";
        public const string ContestLeagueFinished_4 = "RVL_FINISHED_4";
        public const string ContestLeagueFinished_5 = "RVL_FINISHED_5";
        public const string ContestLeagueFinished_Unknown = "RVL_FINISHED_UNKNOWN";
        public const string ContestLeagueWeek = "RVL_WEEK";
        public const string ContestLeagueSecurePositionToWin = "RVL_SECURE_POSITIONS_TO_WIN";
        public const string ContestLeagueSecurePositionToBePromouted = "RVL_SECURE_POSITIONS_TO_BE_PROMOTED";
        public const string ContestLeagueFinalizing = "RVL_FINALIZING";
        public const string ContestLeagueWeekAndTime = "RVL_WEEK_N_TIME";

        public const string NeedMoreWhistleKey = "YNW_DESCRIPTION_WHISTLE";
        public const string NeedMoreWhistlesKey = "YNW_DESCRIPTION_WHISTLES";
        public const string NeedMoreCoinssKey = "YNW_DESCRIPTION_COIN";
        public const string NeedMoreCoinKey = "YNW_DESCRIPTION_COINS";

        public const string CharacterBaseCategory = "CATEGORY_ELLETRA";
        public const string CharacterLapsedCategory = "CATEGORY_LAPSED";

        public const string TimeLeftLocKey = "LEFT";
        public const string TimeLeftShortLocKey = "LEFT_SHORT";
        /// <summary>
        /// LeagueCaseKey is a format template: string.Format(LeagueCaseKey, 2) yields
        /// "RVL_LEAGUE_2_CASE".
        /// </summary>
        public const string LeagueCaseKey = "RVL_LEAGUE_{0}_CASE";

        public const string BagLot = "B_Bag";

        public const string FriendsGiftingBoxRender = "FriendGiftingBoxRender";

        /// <summary>
        /// An array cannot be const, so Regions is static readonly; the reference is fixed, but any
        /// caller can still reassign its single element.
        /// </summary>
        public static readonly string[] Regions = { "London" };

        /// <summary>
        /// Declared uint, so it cannot hold a negative value; no unit is stated here.
        /// </summary>
        public const uint OnlineTimeout = 600;

        public const string TermsUrlKey = "SETTINGS_TERMS_URL";

        /// <summary>
        /// Scene has one member, MainScene, whose underlying value is 0.
        /// </summary>
        public enum Scene { MainScene }
    }
}
