// Stand-in for UnityEngine's immediate-mode GUI (engine not rebuilt): nothing is drawn; the labels drawn in a frame are recorded
// and a button reports a press that the start program asked for by its label.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        // Set by the start program (`gui LABEL`); the first Button drawn with that label returns true once and clears it.
        public static string pendingClick;
        // Every label and button text drawn; the caller clears it.
        public static List<string> drawnLabels = new List<string>();
        public static void Label(Rect position, string text, GUIStyle style) => drawnLabels.Add(text);
        public static bool Button(Rect position, string text) => Press(text);

        static bool Press(string text)
        {
            drawnLabels.Add(text);
            if (pendingClick == null || pendingClick != text) return false;
            pendingClick = null;
            return true;
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }
}
