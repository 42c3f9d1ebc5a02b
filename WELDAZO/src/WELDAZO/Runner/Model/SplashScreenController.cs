using UnityEngine;

namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// The splash the loader shows while the game starts: the "SplashScreen" prefab of Resources
	/// when the build has one, else none (the loader then skips the splash and its fade).
	/// </summary>
	public class SplashScreenController
	{
		private const string SplashScreenPrefab = "SplashScreen";
		private const float SplashFadeTime = 2f;

		/// <summary>
		/// The Resources path of the splash prefab; empty for none.
		/// </summary>
		public string SplashScreen { get; private set; }

		/// <summary>
		/// Seconds the splash stays before the loader fades it out.
		/// </summary>
		public float FadeTime { get; private set; }

		public void Setup()
		{
			SplashScreen = Resources.Load<GameObject>(SplashScreenPrefab) != null ? SplashScreenPrefab : string.Empty;
			FadeTime = SplashFadeTime;
		}
	}
}
