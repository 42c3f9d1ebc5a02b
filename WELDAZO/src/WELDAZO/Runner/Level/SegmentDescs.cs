namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// A segment the debug tools loop on, written as Difficulty:Setting:Template[:Decor].
    /// </summary>
    public class LoopedSegmentDesc
    {
        public string DifficultyName;
        public string SettingName;
        public string SegmentTemplateName;
        public string DecorTemplateName;
    }

    /// <summary>
    /// An entry of the generator's debug log of generated segments.
    /// </summary>
    public class GeneratedSegmentDesc
    {
    }
}
