// Stand-in for Unity's immediate-mode GUI (not the engine): nothing is drawn; a button or toggle is clicked when the host
// has queued a click on its text (HostLoop.Click; "text#n": the n-th control with that text in the OnGUI pass), a text
// field or slider takes the value the host queued for the n-th one drawn in the pass (HostLoop.Input), all only while
// GUI.enabled; the labels drawn right after a click or input are printed.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class GUIStyle
	{
		public RectOffset border { get; set; }
		public int fontSize { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public bool stretchWidth { get; set; } = true;

		public static implicit operator GUIStyle(string styleName)
		{
			switch (styleName) {
				case "button": return GUI.skin.button;
				case "toggle": return GUI.skin.toggle;
				case "textfield": return GUI.skin.textField;
				default: return GUI.skin.label;
			}
		}
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle button { get; } = new GUIStyle();
		public GUIStyle label { get; } = new GUIStyle();
		public GUIStyle toggle { get; } = new GUIStyle();
		public GUIStyle textField { get; } = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	public class GUI
	{
		public static GUISkin skin { get; } = new GUISkin();
		public static bool enabled { get; set; } = true;

		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void SetNextControlName(string name) { }

		// the screen after a click: its labels are printed ("[label] text") in the next OnGUI pass
		internal static int labelFrame = -1;
		internal static bool Clicked(string text)
		{
			int n = Drawn("click " + text.Trim());
			if (!enabled || !HostLoop.TakeClick(text, n)) return false;
			labelFrame = Time.frameCount + 1;
			return true;
		}

		// the value the host queued for this text field ("type") or slider ("slide"), or null
		internal static string Input(string control)
		{
			int n = Drawn(control);
			string value = enabled ? HostLoop.TakeInput(control, n) : null;
			if (value != null) labelFrame = Time.frameCount + 1;
			return value;
		}

		// controls drawn so far in this frame's OnGUI pass, by kind (and text)
		static readonly Dictionary<string, int> drawn = new Dictionary<string, int>();
		internal static void NewPass() { drawn.Clear(); }
		static int Drawn(string key)
		{
			drawn.TryGetValue(key, out int n);
			return drawn[key] = n + 1;
		}
	}

	public class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { if (Time.frameCount == GUI.labelFrame) HostLoop.Print("[label] " + text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Input("type") ?? text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
		{
			string typed = GUI.Input("type");
			return typed == null ? text : typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
		}
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			string set = GUI.Input("slide");
			return set == null ? value : Mathf.Clamp(float.Parse(set, CultureInfo.InvariantCulture), Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options)
		{
			for (int i = 0; i < texts.Length; i++) if (GUI.Clicked(texts[i])) return i;
			return selected;
		}

		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption(); }
	}
}
