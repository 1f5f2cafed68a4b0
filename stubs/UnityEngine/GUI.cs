// Stand-in for Unity's immediate-mode GUI (not the engine): nothing is drawn; a button or toggle is clicked when the host
// has queued a click on its text (HostLoop.Click), and only while GUI.enabled; the labels drawn right after a click are printed.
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
			if (!enabled || !HostLoop.TakeClick(text)) return false;
			labelFrame = Time.frameCount + 1;
			return true;
		}
	}

	public class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { if (Time.frameCount == GUI.labelFrame) HostLoop.Print("[label] " + text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }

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
