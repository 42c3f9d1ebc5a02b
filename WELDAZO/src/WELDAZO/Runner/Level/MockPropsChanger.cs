using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// Segment templates name mock props; the PrefabMapping tables say which prefab and obstacle
    /// type stand for a mock. The region table (rows: mock, prefab, obstacle type) applies
    /// everywhere; the setting table (rows: decor name, mock, prefab, obstacle type) overrides it
    /// for one decor. An unmapped mock is its own prefab, of the default obstacle type.
    /// </summary>
    public class MockPropsChanger : IMockPropsChanger
    {
        private readonly Dictionary<string, Mapping> _regionMappings = new Dictionary<string, Mapping>();
        private readonly Dictionary<string, Mapping> _settingMappings = new Dictionary<string, Mapping>();

        private struct Mapping
        {
            public string PrefabName;
            public ObstacleType ObstacleType;
        }

        public void Configure(params IConfigTable[] configTables)
        {
            _regionMappings.Clear();
            _settingMappings.Clear();
            foreach (var row in configTables.OfType<PrefabMappingTable>().SelectMany(x => x.Rows))
            {
                _regionMappings[row[0]] = ToMapping(row[1], row[2]);
            }
            foreach (var row in configTables.OfType<PrefabMappingSettingTable>().SelectMany(x => x.Rows))
            {
                _settingMappings[row[0] + "/" + row[1]] = ToMapping(row[2], row[3]);
            }
        }

        public string GetPrefabNameForMock(string propName, string decorName)
        {
            Mapping mapping;
            return TryGetMapping(propName, decorName, out mapping) ? mapping.PrefabName : propName;
        }

        public ObstacleType GetObstacleTypeForMock(string propName, string decorName)
        {
            Mapping mapping;
            return TryGetMapping(propName, decorName, out mapping) ? mapping.ObstacleType : ObstacleType.Default;
        }

        private bool TryGetMapping(string propName, string decorName, out Mapping mapping)
        {
            return _settingMappings.TryGetValue(decorName + "/" + propName, out mapping)
                || _regionMappings.TryGetValue(propName, out mapping);
        }

        private static Mapping ToMapping(string prefabName, string obstacleType)
        {
            return new Mapping
            {
                PrefabName = prefabName,
                ObstacleType = string.IsNullOrEmpty(obstacleType)
                    ? ObstacleType.Default
                    : (ObstacleType) System.Enum.Parse(typeof(ObstacleType), obstacleType)
            };
        }
    }
}
