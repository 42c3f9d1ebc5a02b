using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Runner.Model.Bonuses
{
	/// <summary>
	/// A named set of bonuses with their relative weights (Bonuses.groups).
	/// </summary>
	public class BonusGroup
	{
		public BonusGroup(string name)
		{
			Name = name;
			WeightedBonuses = Enumerable.Empty<WeightedBonus>();
		}

		public string Name { get; private set; }

		public IEnumerable<WeightedBonus> WeightedBonuses { get; private set; }

		public void SetBonusesAndWeights(IEnumerable<WeightedBonus> weightedBonuses)
		{
			WeightedBonuses = weightedBonuses.ToList();
		}

		/// <summary>
		/// The "name" column (matched without regard to case) names the group; every other column
		/// is headed by a bonus id and holds that bonus's weight, and an empty cell leaves the
		/// bonus out. The weights come back by bonus id, to be resolved to bonuses by the caller.
		/// </summary>
		public static BonusGroup ParseFromTable(out Dictionary<int, int> weights, string[] row, string[] header)
		{
			string name = "UNKNOWN";
			var bonusWeights = new Dictionary<int, int>();

			row.Length.Times(i =>
			{
				string val = row[i];
				if (header[i].ToLower() == "name")
				{
					name = val;
				}
				else if (val.IsNotBlank())
				{
					bonusWeights.Add(int.Parse(header[i]), int.Parse(val));
				}
			});

			weights = bonusWeights;
			return new BonusGroup(name);
		}
	}
}
