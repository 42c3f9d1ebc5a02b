using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Bonuses;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// The bonuses and bonus groups of the config, and weighted picks from a group.
	/// </summary>
	public interface IBonusController : IConfigurable
	{
		Bonus ResolveBonusGroup(string bonusGroupID);

		BonusGroup GetBonusGroup(string bonusGroupID);
	}
}
