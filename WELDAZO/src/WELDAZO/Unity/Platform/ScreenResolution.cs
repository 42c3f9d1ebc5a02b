/*
 * Screen resolution classes: SD, HD and SHD.
 */
namespace WELDAZO.Unity.Platform
{
	public enum ScreenResolution
	{
		SD,
		HD,
		SHD
	}
}
