using UnityEngine;

namespace WELDAZO.Runner.Utility
{
	/// <summary>
	/// Paints the widget on this object with one colour of its palette (e.g. a league's colour,
	/// index 0 for league colour 1). An index past the palette leaves the colour as it is.
	/// </summary>
	public class ColorSwitcher : MonoBehaviour
	{
		[SerializeField]
		private Color[] _colors = new Color[0];

		public void SetColor(int index)
		{
			if (index < 0 || index >= _colors.Length)
			{
				return;
			}

			var widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.color = _colors[index];
			}
		}
	}
}
