// Part of the Unity engine stand-in: the immediate-mode GUI (GUI, GUILayout, GUIStyle) and Gizmos: nothing is
// drawn; the player loop runs the GUI pass (OnGUI) every frame, and the player's input reaches its controls
// through GUIInput (the host's and the tests' entry): a click on a control of the text given (a button, or an
// entry of a selection grid), text typed into the field after the label given. Otherwise a button is not
// pressed, a field keeps its text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUIInput
    {
        private static readonly List<string> Clicks = new List<string>();
        private static readonly Dictionary<string, string> Typed = new Dictionary<string, string>();
        private static string _lastLabel;

        /// <summary>The player clicks the control showing this text in the next GUI pass that shows it.</summary>
        public static void Click(string text)
        {
            Clicks.Add(text);
        }

        /// <summary>The player types this text into the field that follows the label.</summary>
        public static void Type(string label, string text)
        {
            Typed[label] = text;
        }

        public static void Reset()
        {
            Clicks.Clear();
            Typed.Clear();
            _lastLabel = null;
        }

        internal static bool Clicked(string text)
        {
            return Clicks.Remove(text);
        }

        internal static int Selected(int selected, string[] texts)
        {
            int index = Array.FindIndex(texts, t => Clicks.Contains(t));
            if (index < 0)
            {
                return selected;
            }
            Clicks.Remove(texts[index]);
            return index;
        }

        internal static void Labelled(string text)
        {
            _lastLabel = text;
        }

        internal static string Field(string text)
        {
            string typed;
            if (_lastLabel != null && Typed.TryGetValue(_lastLabel, out typed))
            {
                Typed.Remove(_lastLabel);
                return typed;
            }
            return text;
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static Color backgroundColor { get; set; } = Color.white;

        public static bool enabled { get; set; } = true;

        public static int depth { get; set; }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static bool Button(Rect position, string text)
        {
            // A queued click on this text counts even while GUI.enabled is false. In Unity, a
            // disabled control does not respond to clicks.
            return GUIInput.Clicked(text);
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUIInput.Labelled(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIInput.Labelled(text);
        }

        public static void Label(Texture image, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            // As in GUI.Button, GUI.enabled is not checked, so a click reaches this button even
            // when Unity would ignore it.
            return GUIInput.Clicked(text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUIInput.Clicked(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            // The value comes back unchanged even if GUIInput.Click named this text. In Unity,
            // clicking a toggle flips its value.
            return value;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return GUIInput.Field(text);
        }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUIInput.Field(text);
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            return GUIInput.Selected(selected, texts);
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUIInput.Selected(selected, texts);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            // The position always comes back unchanged, so the player cannot scroll. Unity returns
            // the position as moved by scroll input.
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
        }

        public static void EndArea()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
        }

        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; }

        public bool wordWrap { get; set; }

        public bool richText { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;

        public Texture2D background { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawRay(Ray r)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }

        public static void DrawIcon(Vector3 center, string name, bool allowScaling)
        {
        }
    }
}
