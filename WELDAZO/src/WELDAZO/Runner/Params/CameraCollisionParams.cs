/*
 * Carries one flag, fixed at construction, telling whether a camera collision is an enter.
 */
namespace WELDAZO.Runner.Params
{
	public class CameraCollisionParams
	{
		public bool Enter {get; private set;}

		public CameraCollisionParams (bool enter)
		{
			Enter = enter;
		}
	}
}
