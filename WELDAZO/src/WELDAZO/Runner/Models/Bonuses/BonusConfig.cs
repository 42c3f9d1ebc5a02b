/*
 * Loads bonuses and weighted bonus groups from two config tables and serves them by id or by group
 * name. Configure must parse bonuses before groups, because each group resolves its bonus ids
 * through GetBonus while it is parsed. Both lookups return null for unknown keys instead of
 * throwing.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Config;

namespace WELDAZO.Runner.Models.Bonuses
{
    public class BonusConfig : IConfigurable, IBonusConfig
    {
        private readonly Dictionary<int, Bonus> _bonuses = new Dictionary<int, Bonus>();
        private readonly Dictionary<string, BonusGroup> _groups = new Dictionary<string, BonusGroup>();

        #region IBonusConfig Implmenetation

        public Bonus GetBonus(int id)
        {
            if (_bonuses.ContainsKey(id))
                return _bonuses[id];
            return null;
        }

        public BonusGroup GetBonusGroup(string id)
        {
            if (_groups.ContainsKey(id))
                return _groups[id];
            return null;
        }
        #endregion

        #region IConfigurable Implementation

        /// <summary>
        /// First() throws InvalidOperationException if either table type is missing. The
        /// dictionaries are never cleared, so a second Configure call fails on duplicate keys.
        /// </summary>
        public void Configure(params IConfigTable[] configTables)
        {
            // parse bonuses
            ParseBonuses(configTables.OfType<BonusesConfigTable>().First());
            // parse groups
            ParseBonusGroups(configTables.OfType<BonusGroupsConfigTable>().First());
        }

        #endregion

        private void ParseBonuses(BonusesConfigTable table)
        {
            foreach(var row in table.Rows)
            {
                var bonus = Bonus.ParseFromTable(row, table.Header);
                // Add throws on a duplicate id, including two rows that both lack an id column and
                // so both default to -1.
                _bonuses.Add(bonus.ID, bonus);
            }
        }

        private void ParseBonusGroups(BonusGroupsConfigTable table)
        {
            foreach(var row in table.Rows)
            {
                Dictionary<int, int> bonusesIDWeightsDict;
                // The group comes back together with an out map from bonus id to weight.
                var bonusGroup = BonusGroup.ParseFromTable(out bonusesIDWeightsDict, row, table.Header);
                // An id with no matching bonus yields a WeightedBonus whose Bonus is null, because
                // GetBonus returns null. Groups are keyed by Name, so a duplicate name throws.
                bonusGroup.SetBonusesAndWeights(bonusesIDWeightsDict.Select(kvp => new WeightedBonus(GetBonus(kvp.Key), kvp.Value)));
                _groups.Add(bonusGroup.Name, bonusGroup);
            }
        }
    }
}
