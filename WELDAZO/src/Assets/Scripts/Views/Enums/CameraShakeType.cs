/*
 * Kinds of collision or movement event that pick a camera shake.
 */
namespace Assets.Scripts.Views.Enums
{
	public enum CameraShakeType
	{
		Stumble,
		Landing,
		FullColliding,
		CollidingWithScooter
	}
}
