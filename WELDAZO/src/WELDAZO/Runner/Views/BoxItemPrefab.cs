/*
 * Unity component exposing an inspector-editable light color, white by default.
 */
namespace WELDAZO.Runner.Views
{
    using UnityEngine;

    public class BoxItemPrefab : MonoBehaviour
    {
        [SerializeField]
        public Color32 LightColor = Color.white;
    }
}
