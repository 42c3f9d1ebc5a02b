namespace WELDAZO.Runner.Model.Enums
{
	/// <summary>
	/// States, whether real prize exists at present moment
	/// </summary>
	public enum RealPrizeType
	{
		/// <summary>
		/// None is 0, so an unset value means no real prize.
		/// </summary>
		None,
		Drawing,
		Compulsory
	}
}
