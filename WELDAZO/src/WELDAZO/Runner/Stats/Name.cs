namespace WELDAZO.Runner.Stats
{
	/// <summary>
	/// Button names sent with StatsSender.OnUserPressedButton.
	/// </summary>
	public static class Name
	{
		public const string Pause = "Pause";
		public const string Medal = "Medal";
		public const string Headstart = "Headstart";
		public const string FacebookLogin = "FacebookLogin";
	}
}
