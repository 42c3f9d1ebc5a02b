using System.Collections.Generic;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Bonuses;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Level
{
    public interface ILevelGenerator
    {
        string CurrentSettingName { get; }
        void Init(string difficultyName);
        bool TryChangeDifficulty(string difficultyName);
        void ChangeSetting(bool allowScooterSegments, bool withCheckpoint = false);
        Segment GenerateSegment(Position offset, bool allowScooterSegments, string setting = null);
    }

    /// <summary>
    /// The generator's debug state: the looped difficulty and segments, and the generated log.
    /// </summary>
    public interface ILevelGeneratorDebug
    {
        string LoopedDifficulty { get; set; }
        LoopedSegmentDesc LoopedSegment { get; set; }
        IEnumerable<LoopedSegmentDesc> LoopedSegmentSequence { get; set; }
        IEnumerable<GeneratedSegmentDesc> GeneratedSegments { get; }
    }

    public interface ILevelPickupsGenerator
    {
        void GeneratePickups(Segment segment, SpeedSettings speedSettings, BallsParams ballsParams);
        BasePickup GeneratePickup(Bonus bonus, int spawnPointIndex);
    }

    /// <summary>
    /// Maps a prop of a segment template to the prefab and obstacle type used for it in a decor
    /// setting (the PrefabMapping config tables).
    /// </summary>
    public interface IMockPropsChanger : Generic.Config.IConfigurable
    {
        string GetPrefabNameForMock(string propName, string decorName);
        ObstacleType GetObstacleTypeForMock(string propName, string decorName);
    }

    public interface ILevelDatabase
    {
        IEnumerable<string> Difficulties { get; }
    }
}
