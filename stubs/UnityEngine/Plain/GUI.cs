// Stand-in for UnityEngine IMGUI (engine stand-in): GUI and GUILayout draw nothing; the host's OnGUI pass (Host.step) records the
// text of each control drawn (Host.guiText), presses the button whose text Host.pressGUI named and types what Host.typeGUI gave into
// the n-th text field of the pass; windows call their functions as Unity does. Sliders return the value handed in.
namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyle
	{
		public RectOffset margin = new RectOffset(), padding = new RectOffset();
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUI
	{
		internal static readonly System.Collections.Generic.List<string> s_drawn = new System.Collections.Generic.List<string>();
		internal static string s_press;
		internal static readonly System.Collections.Generic.Dictionary<int, string> s_typed = new System.Collections.Generic.Dictionary<int, string>();
		internal static int s_field;
		internal static void beginPass() { s_drawn.Clear(); s_field = 0; }
		internal static void draw(string text) { s_drawn.Add(text); }
		/// <summary>
		/// Every call records the text, but only the first control drawn with the text held in
		/// s_press returns true; s_press is then cleared so the press counts once. In Unity a
		/// button returns true when it is clicked.
		/// </summary>
		internal static bool press(string text)
		{
			draw(text);
			if (s_press == null || s_press != text) return false;
			s_press = null;
			return true;
		}
		/// <summary>
		/// Text fields are numbered in draw order from the reset done by beginPass. A typed string
		/// stored under this number replaces the text once and is then removed, so later passes
		/// return whatever text the caller hands back in.
		/// </summary>
		internal static string field(string text)
		{
			string typed;
			if (s_typed.TryGetValue(s_field++, out typed)) { s_typed.Remove(s_field - 1); text = typed; }
			draw(text);
			return text;
		}

		public delegate void WindowFunction(int id);
		public static Color color = Color.white;
		public static int depth;

		public static void Label(Rect position, string text) { draw(text); }
		public static void Box(Rect position, string text) { draw(text); }
		public static bool Button(Rect position, string text) { return press(text); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true, float imageAspect = 0f) { }
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { draw(text); func(id); return clientRect; }
		public static void BringWindowToFront(int windowID) { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.draw(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.press(text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.field(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.field(text); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { GUI.draw(text); func(id); return screenRect; }
	}
}
