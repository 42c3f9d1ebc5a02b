/*
 * Holds one uniform choice: its character, name and icon, plus a selection highlight kept in step
 * with Selected. When clicked, it passes itself to the view to switch uniform.
 */
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Common;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    public class UniformData : MonoBehaviour
    {
        [SerializeField] private UISprite _selection;

        public GameCenterView View;
        public string Character;

        public string Name;
        public UISprite Icon;

        private bool _selected;
        private bool _available;

        public bool Selected
        {
            get { return _selected; }

            set
            {
                _selected = value;
                _selection.gameObject.SetActive(_selected);
            }
        }

        public bool Available { get; set; }

        /// <summary>
        /// Invoked by name through NGUI's OnClick message rather than by a direct call.
        /// </summary>
        private void OnClick()
        {
            View.SwitchUniform(this);
        }
    }
}
