/*
 * Shadow rendering modes: multiple blobs or rendered shadows.
 */
namespace WELDAZO.Unity.Platform
{
	public enum ShadowsType 
	{
		MultiBlob, 
		Rendered 
	}
}
