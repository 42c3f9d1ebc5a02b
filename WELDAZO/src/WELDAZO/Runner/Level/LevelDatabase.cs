using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// All segment templates of the level: Segments are the track pieces, each under a difficulty
    /// and a setting (its transitions name the setting or "Diff" they lead to); DecorTemplates
    /// are the decor pieces laid beside a segment, found by its DecorName.
    /// </summary>
    public class LevelDatabase : ScriptableObject, ILevelDatabase
    {
        public List<SegmentTemplate> Segments = new List<SegmentTemplate>();
        public List<SegmentTemplate> DecorTemplates = new List<SegmentTemplate>();

        public IEnumerable<string> Difficulties
        {
            get { return Segments.Select(x => x.DifficultyName).Distinct(); }
        }

        public IEnumerable<string> Settings
        {
            get { return Segments.Select(x => x.SettingName).Distinct(); }
        }

        /// <summary>
        /// Without a setting, the templates of every setting of the difficulty.
        /// </summary>
        public IEnumerable<SegmentTemplate> FindSegmentTemplates(string difficultyName, string settingName = null)
        {
            return Segments.Where(x => x.DifficultyName == difficultyName && (settingName == null || x.SettingName == settingName));
        }

        public IEnumerable<SegmentTemplate> FindDecorTemplates(string decorName)
        {
            return DecorTemplates.Where(x => x.DecorName == decorName);
        }

        /// <summary>
        /// The settings a run of this difficulty can start in: those with regular segments (no
        /// transition, no checkpoint), other than a scooter's, whose segments follow a scooter
        /// pickup.
        /// </summary>
        public IEnumerable<string> FindDifficultySettings(string difficultyName)
        {
            return FindSegmentTemplates(difficultyName)
                .Where(x => string.IsNullOrEmpty(x.TransitionType) && !x.IsCheckPointSegment && !x.CheckForScooterCapability(true, false))
                .Select(x => x.SettingName).Distinct();
        }
    }
}
