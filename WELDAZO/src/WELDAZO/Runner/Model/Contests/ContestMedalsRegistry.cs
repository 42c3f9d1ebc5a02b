/*
 * Loads medal definitions from the medals config table and turns medal ids into sprite names
 * ordered by priority. Configure must run first, since lookups read the loaded array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Config;
using UnityEngine;

namespace WELDAZO.Runner.Model.Contests
{
    public class ContestMedalsRegistry
    {
		private ContestLeagueMedalInfo[] _medals;
		public ContestMedalsRegistry()
        {
        }

		public void Configure(params IConfigTable[] configTables)
        {
			LoadMedalsConfig(configTables.OfType<ContestLeaguesMedalsTable>().First());
        }

		/// <summary>
		/// Unknown ids are dropped, and the comparison puts higher Priority first, so ids with
		/// priorities 1 and 5 yield the priority-5 sprite first.
		/// </summary>
		public IEnumerable<string> ConvertToSprites(IEnumerable<string> medalIDs)
        {
			var medals = medalIDs
				.Select(x => GetMedal(x))
				.Where(x => x != null)
				.Sort((x, y) => y.Priority - x.Priority);
				
	        var sprites = medals.Select(x => x.Sprite);

	        return sprites;
        }


		/// <summary>
		/// Linear scan returning the first medal with this id, or null.
		/// </summary>
		public ContestLeagueMedalInfo GetMedal(string medalID)
		{
			for (var i = 0; i < this._medals.Length; i++)
			{
				var medal = this._medals[i];
				if (medal.ID == medalID)
				{
					return medal;
				}
			}
			return null;
		}

        void LoadMedalsConfig(ContestLeaguesMedalsTable tbl)
        {
			_medals = tbl.ReadMedalsInfo().ToArray();
		}
	}
}
