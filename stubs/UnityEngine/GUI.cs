// Stand-in for Unity's immediate-mode GUI (the OnGUI debug menus): a Button returns true once for
// the label the host clicked; a slider returns the value the host set for it, else the value
// passed in, held within its range; what is drawn each frame is kept so the host can show it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption { }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        /// <summary>Labels of the buttons, labels and boxes drawn in the last complete OnGUI pass.</summary>
        public static List<string> drawn = new List<string>();
        /// <summary>Slider values the last complete pass drew, in drawing order.</summary>
        public static List<float> sliders = new List<float>();
        /// <summary>GUI.matrix in effect when each entry of drawn was drawn.</summary>
        public static List<Matrix4x4> matrices = new List<Matrix4x4>();
        static List<string> drawing = new List<string>();
        static List<Matrix4x4> matrixDrawing = new List<Matrix4x4>();
        static List<float> sliderDrawing = new List<float>();
        static string pendingClick;
        static readonly Dictionary<int, float> pendingSliders = new Dictionary<int, float>();

        /// <summary>The host clicks the first button drawn with this label in the next pass.</summary>
        public static void Click(string label) { pendingClick = label.Trim(); }

        /// <summary>The host sets the n-th slider (in drawing order) in the next pass.</summary>
        public static void SetSlider(int index, float value) { pendingSliders[index] = value; }

        internal static void BeginFrame()
        {
            drawing = new List<string>();
            sliderDrawing = new List<float>();
            matrixDrawing = new List<Matrix4x4>();
        }

        internal static void EndFrame()
        {
            drawn = drawing;
            sliders = sliderDrawing;
            matrices = matrixDrawing;
            pendingClick = null;
            pendingSliders.Clear();
            matrix = Matrix4x4.identity;
            color = Color.white;
        }

        static void Draw(string text)
        {
            drawing.Add(text);
            matrixDrawing.Add(matrix);
        }

        internal static bool Pressed(string text)
        {
            Draw(text);
            if (pendingClick != null && text.Replace("\n", " ").Trim() == pendingClick)
            {
                pendingClick = null;
                return true;
            }
            return false;
        }

        public static bool Button(Rect position, string text) { return Pressed(text); }
        public static void Label(Rect position, string text) { Draw(text); }
        public static void Box(Rect position, string text) { if (!string.IsNullOrEmpty(text)) Draw(text); }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            float v;
            if (pendingSliders.TryGetValue(sliderDrawing.Count, out v)) value = v;
            value = Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
            sliderDrawing.Add(value);
            return value;
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
    }
}
