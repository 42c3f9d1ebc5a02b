using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// The tints of an icon: normal, and disabled for what the player does not have yet.
    /// </summary>
    public class IconStateColors : MonoBehaviour
    {
        public Color Normal = Color.white;

        public Color Disabled = Color.gray;
    }
}
