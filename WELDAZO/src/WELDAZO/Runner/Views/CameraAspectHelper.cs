/*
 * Fits the attached camera's viewport rect to a 2:3 aspect on Awake.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views {
	[RequireComponent(typeof (Camera))]
	public class CameraAspectHelper : MonoBehaviour {

		[SerializeField] private Transform _transformToScale;

		public void Awake() {
			SetAspect(2, 3);
		}

		public void SetAspect(float w, float h) {
			float targetaspect = w/h;
			float windowaspect = (float) Screen.width/(float) Screen.height;
			// For a 1080x1920 screen, 0.5625 / 0.667 gives a height of about 0.84 and a width of
			// about 1.19. The rect's x and y are kept.
			float scaleheight = windowaspect/targetaspect;

			float scalewidth = 1f/scaleheight;
			var camRect = GetComponent<Camera>().rect;
			camRect = new Rect(camRect) {width = scalewidth, height = scaleheight};
			GetComponent<Camera>().rect = camRect;
		}
	}
}
