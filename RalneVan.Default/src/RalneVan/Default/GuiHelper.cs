/*
 * Lazily builds and caches the IMGUI styles and background textures used by the purchase menu.
 * Each style property creates its GUIStyle on first access by copying from GUI.skin, which Unity
 * allows only during a GUI pass, so first access must happen inside OnGUI. The textures are
 * decoded from PNG resources embedded in this assembly. The window and button styles share the
 * same Back instance.
 */
using RalneVan.Impl;
using UnityEngine;

namespace RalneVan.Default
{
    internal static class GuiHelper
    {
        private static Texture2D _white;
        private static Texture2D _whiteInverted;

        private static GUIStyle _windowStyle;
        private static GUIStyle _titleStyle;
        private static GUIStyle _labelStyle;
        private static GUIStyle _buttonStyle;
        private static GUIStyle _textFieldStyle;

        /// <summary>
        /// Each getter creates its value on first read and keeps it in the static field for all
        /// later reads.
        /// </summary>
        public static GUIStyle WindowStyle { get { return _windowStyle ?? (_windowStyle = CreateWindowStyle()); } }
        public static GUIStyle TitleStyle { get { return _titleStyle ?? (_titleStyle = CreateTitleStyle()); } }
        public static GUIStyle LabelStyle { get { return _labelStyle ?? (_labelStyle = CreateLabelStyle()); } }
        public static GUIStyle ButtonStyle { get { return _buttonStyle ?? (_buttonStyle = CreateButtonStyle()); } }

        public static Texture2D Back { get { return _white ?? (_white = LoadTexture("white.png", 12, 12)); } }
        public static Texture2D BackInverted { get { return _whiteInverted ?? (_whiteInverted = LoadTexture("white_inverted.png", 12, 12)); } }

        private static GUIStyle CreateWindowStyle()
        {
            // This starts from the skin's box style, then replaces its background with the
            // embedded white texture.
            var windowStyle = new GUIStyle(GUI.skin.box) { fontStyle = FontStyle.Bold, fontSize = 20 };
            windowStyle.normal.background = Back;
            return windowStyle;
        }

        private static GUIStyle CreateTitleStyle()
        {
            var titleStyle = new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold, alignment = TextAnchor.UpperCenter, fontSize = 20 };
            titleStyle.normal.textColor = Color.black;
            return titleStyle;
        }

        private static GUIStyle CreateLabelStyle()
        {
            var labelStyle = new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter, fontSize = 15 };
            labelStyle.normal.textColor = Color.black;
            return labelStyle;
        }

        private static GUIStyle CreateButtonStyle()
        {
            var buttonStyle = new GUIStyle(GUI.skin.button) { fontSize = 30 };
            buttonStyle.normal.background = Back;
            buttonStyle.normal.textColor = Color.black;
            // A pressed button swaps to the inverted texture with blue text. Hovering keeps the
            // normal background and only turns the text blue.
            buttonStyle.active.background = BackInverted;
            buttonStyle.active.textColor = Color.blue;
            buttonStyle.hover.background = Back;
            buttonStyle.hover.textColor = Color.blue;
            return buttonStyle;
        }

        public static Texture2D LoadTexture(string resourceName, int width, int height)
        {
            var bytes = EmbededResources.LoadResource(typeof(GuiHelper).Assembly, resourceName);

            Texture2D result = null;
            // Point filtering keeps the pixels sharp when the small texture is stretched across a
            // whole window or button. LoadImage then resizes the texture to the decoded image's
            // own dimensions.
            result = new Texture2D(width, height, TextureFormat.ARGB32, false, true) {filterMode = FilterMode.Point};
            result.LoadImage(bytes);
            // The texture is cached in a static field, so this flag keeps it out of the hierarchy
            // and stops scene unloads from destroying it.
            result.hideFlags = HideFlags.HideAndDontSave;

            return result;
        }
    }
}
