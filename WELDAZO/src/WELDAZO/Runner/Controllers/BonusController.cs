/*
 * Loads bonuses and weighted bonus groups from config tables and resolves a group into one
 * randomly chosen bonus. Configure must run before any lookup, and it parses bonuses before groups
 * because each group entry looks up its bonus by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Bonuses;
using WELDAZO.Runner.Model.Config;

using UnityEngine;

using Object = UnityEngine.Object;
using WELDAZO.Generic.Monads;

namespace WELDAZO.Runner.Controllers
{
  public class BonusController : IConfigurable, IBonusController
  {
    /// <summary>
    /// Keyed by bonus ID; a duplicate ID in the table makes Dictionary.Add throw.
    /// </summary>
    private readonly Dictionary<int, Bonus>      _bonuses = new Dictionary<int, Bonus>();
    private readonly Dictionary<string, BonusGroup> _groups  = new Dictionary<string, BonusGroup>();

    [Inject]
    public IGameState GameState { get; set; }

    #region Implementation of IBonusController

    public Dictionary<int, Bonus>      Bonuses { get { return _bonuses; } }
    public Dictionary<string, BonusGroup> Groups  { get { return _groups; } }

    public Bonus ResolveBonusGroup(string bonusGroupID)
    {
      BonusGroup group = GetBonusGroup(bonusGroupID);
      if (group == null)
        return null;

      DayEventBonus dayEvt = GameState.CurrDayEventBonus;

      Bonus result = RandomUtils.GetRandomWeightedValue( group.WeightedBonuses.Select(
        wb =>
        {
          int weight = wb.Weight;
          if (wb.Bonus.BonusType == BonusType.Nothing)
          {
            // Rounded up, so a weight of 10 with a modifier of 0.25 becomes 3.
            weight = (int)Math.Ceiling(weight * GameState.NothingChanceModifier);
          }

          if (wb.Bonus.BonusType == BonusType.Bag
            && dayEvt.type == DayEventBonusType.MisteryBoxDropRateMultplier)
          {
            // Applies only during the mystery-box day event and is truncated, so a weight of 10 at
            // a rate of 1.25 becomes 12.
            weight = (int)(weight * dayEvt.rate);
          }

          return Tuple.New(wb.Bonus, weight);
        }));
      return result;
    }

    public BonusGroup GetBonusGroup(string bonusGroupID)
    {
      return _groups.ByKeyOrDefault(bonusGroupID).CheckNull(string.Format("Couldn't find group with ID '{0}'", bonusGroupID));
    }

    public Bonus GetBonus(int bonusID)
    {
      return _bonuses.ByKeyOrDefault(bonusID).CheckNull(string.Format("Couldn't find bonus with ID '{0}'", bonusID));
    }

    #endregion
    #region Implementation of IConfigurable

    public void Configure(params IConfigTable[] configTables)
    {
      // First() throws when no table of the required type is passed in.
      ParseBonuses(configTables.OfType<BonusesConfigTable>().First());
      ParseBonusGroups(configTables.OfType<BonusGroupsConfigTable>().First());
    }

    #endregion

    private void ParseBonuses(BonusesConfigTable table)
    {
      foreach (string[] row in table.Rows)
      {
        Bonus b = Bonus.ParseFromTable(row, table.Header);
        _bonuses.Add(b.ID, b);
      }
    }

    private void ParseBonusGroups(BonusGroupsConfigTable table)
    {
      foreach (string[] row in table.Rows)
     {
        Dictionary<int, int> weights;
        BonusGroup grp = BonusGroup.ParseFromTable(out weights, row, table.Header);
        // Each key is a bonus ID and each value is its weight; the IDs must already be in
        // _bonuses.
        grp.SetBonusesAndWeights(weights.Select(kvp=>new WeightedBonus(GetBonus(kvp.Key), kvp.Value)));
        // Keyed by group name; a duplicate name makes Dictionary.Add throw.
        _groups.Add(grp.Name, grp);
      }
    }
  }
}
