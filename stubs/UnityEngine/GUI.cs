// Stand-in for the Unity engine: immediate-mode GUI. Widgets are recorded, not drawn; a mouse click counts in the
// OnGUI pass of the frame it happens in (GUI coordinates: origin top left).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Serializable]
    public class GUIStyleState { public Color textColor = Color.black; }

    [Serializable]
    public class GUIStyle
    {
        public TextAnchor alignment;
        public FontStyle fontStyle;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public struct Widget
        {
            public string kind, text;
            public Rect rect;
            public object value;
            public override string ToString()
            {
                return kind + " (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") \"" + text + "\"" + (value != null ? " = " + value : "")
                    + " click " + (int)(rect.x + rect.width / 2) + " " + (int)(Screen.height - rect.y - rect.height / 2);
            }
        }

        /// <summary>What OnGUI drew in the last frame.</summary>
        public static readonly List<Widget> drawn = new List<Widget>();
        static readonly List<Widget> current = new List<Widget>();
        static Vector2? click;

        internal static void BeginFrame()
        {
            current.Clear();
            click = Input.GetMouseButtonDown(0) ? new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) : (Vector2?)null;
        }
        internal static void EndFrame() { drawn.Clear(); drawn.AddRange(current); }

        static bool Clicked(Rect r)
        {
            if (click == null || !r.Contains(click.Value)) return false;
            click = null;
            return true;
        }
        static void Add(string kind, Rect r, string text, object value = null) { current.Add(new Widget { kind = kind, rect = r, text = text, value = value }); }

        public static bool Button(Rect position, string text) { Add("Button", position, text); return Clicked(position); }
        public static bool Toggle(Rect position, bool value, string text)
        {
            if (Clicked(position)) value = !value;
            Add("Toggle", position, text, value);
            return value;
        }
        /// <summary>Width of the slider's thumb: a click centres it, so a click within half of it from an end gives that end.</summary>
        const float SliderThumb = 10f;
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            Vector2? at = click;
            if (Clicked(position))
                value = leftValue + (rightValue - leftValue) * Mathf.Clamp01((at.Value.x - position.x - SliderThumb / 2) / (position.width - SliderThumb));
            Add("Slider", position, leftValue + ".." + rightValue, value);
            return value;
        }
        public static void Label(Rect position, string text) { Add("Label", position, text); }
        /// <summary>
        /// The style is ignored in this stub, unlike Unity, which applies its alignment, font and
        /// text colour.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Add("Label", position, text); }
        public static void Box(Rect position, string text) { Add("Box", position, text); }
        /// <summary>
        /// This stub only records the texture's name, unlike Unity, which draws the image in the
        /// rectangle.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { Add("Texture", position, image != null ? image.name : "none"); }
    }
}
