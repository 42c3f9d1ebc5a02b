/*
 * Loads bonuses and bonus groups from two required config tables and serves lookups by id. Bonuses
 * are parsed first because each group turns its bonus ids into WeightedBonus objects through
 * GetBonus.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Config;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

namespace WELDAZO.Runner.Model.Bonuses
{
    public class BonusConfig : IConfigurable, IBonusConfig
    {
        private readonly Dictionary<int, Bonus> _bonuses = new Dictionary<int, Bonus>();
        private readonly Dictionary<string, BonusGroup> _groups = new Dictionary<string, BonusGroup>();

        public Bonus GetBonus(int id)
        {
            return _bonuses.ContainsKey(id) ? _bonuses[id] : null;
        }

        public BonusGroup GetBonusGroup(string id)
        {
            return _groups.ContainsKey(id) ? _groups[id] : null;
        }

        public void Configure(params IConfigTable[] configTables)
        {
            // First() throws InvalidOperationException if either table is missing.
            var bonusesConfig = configTables.OfType<BonusesConfigTable>().First();
            var bonusGroupsConfig = configTables.OfType<BonusGroupsConfigTable>().First();

            ParseBonuses(bonusesConfig);
            ParseBonusGroups(bonusGroupsConfig);
        }

        private void ParseBonuses(BonusesConfigTable table)
        {
            foreach (string[] row in table.Rows)
            {
                var bonus = Bonus.ParseFromTable(row, table.Header);
                // A repeated bonus id, or a repeated group name below, makes Dictionary.Add throw
                // ArgumentException.
                _bonuses.Add(bonus.ID, bonus);
            }
        }

        private void ParseBonusGroups(BonusGroupsConfigTable table)
        {
            foreach (string[] row in table.Rows)
            {
                Dictionary<int, int> bonuses;
                var group = BonusGroup.ParseFromTable(out bonuses, row, table.Header);

                // A group id that has no parsed bonus gets a WeightedBonus whose Bonus is null,
                // because GetBonus returns null for unknown ids.
                group.SetBonusesAndWeights(bonuses.Select(kvp => new WeightedBonus(GetBonus(kvp.Key), kvp.Value)));

                _groups.Add(group.Name, group);
            }
        }
    }
}
