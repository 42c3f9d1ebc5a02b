using System;
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Day events over the week and their popup.
	/// </summary>
	public interface IDayEventController
	{
		/// <param name="setBonusAction">Sets the bonus in force: type, rate and seconds it lasts.</param>
		void Init(Action<DayEventBonusType, float, float> setBonusAction);

		void Enable(bool enable);
	}
}
