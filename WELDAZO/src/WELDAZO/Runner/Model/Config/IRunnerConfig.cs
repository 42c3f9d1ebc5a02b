using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config
{
    public interface IRunnerConfig : IConfig
    {
        /// <summary>
        /// Read-only to callers. Only the implementation changes it.
        /// </summary>
        bool IsInited { get; }
        /// <summary>
        /// The mapping loaded depends on the region name passed in.
        /// </summary>
        void LoadPrefabMappingConfig(string regionName);
        void ProcessAll();
        /// <summary>
        /// The ad settings table, or null when its file was not found.
        /// </summary>
        AdTable AdTable { get; }
    }
}
