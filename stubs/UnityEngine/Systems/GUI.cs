// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUISkin, GUIStyle), GUIElement,
// GUIText, GL and Gizmos. Nothing is drawn; a button reports a click that the host or a test queued with GUI.Click; a text
// field clicked into takes the typed characters (Input.inputString).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>How a GUI element looks; only the font size is kept.</summary>
	public class GUIStyle
	{
		public int fontSize { get; set; }

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle pOther)
		{
			if (pOther != null) {
				fontSize = pOther.fontSize;
			}
		}
	}

	/// <summary>The styles of the GUI controls.</summary>
	public class GUISkin : ScriptableObject
	{
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle textField { get; set; } = new GUIStyle();
		public GUIStyle toggle { get; set; } = new GUIStyle();
	}

	/// <summary>A layout option (fixed width/height, expanding); held only.</summary>
	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly float value;

		internal GUILayoutOption(string pKind, float pValue)
		{
			kind = pKind;
			value = pValue;
		}
	}

	/// <summary>
	/// The immediate-mode GUI. Controls draw nothing. Button(…, text) returns true once for each GUI.Click(text) queued;
	/// Toggle flips and SelectionGrid selects in the same way.
	/// </summary>
	public static class GUI
	{
		public delegate void WindowFunction(int pId);

		private static readonly List<string> pendingClicks = new List<string>();
		private static GUISkin currentSkin;

		public static bool enabled { get; set; } = true;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color color { get; set; } = Color.white;

		public static GUISkin skin
		{
			get { return currentSkin ?? (currentSkin = new GUISkin()); }
			set { currentSkin = value; }
		}

		/// <summary>Queues a click on the control whose text is pText; the next such control to run takes it.</summary>
		public static void Click(string pText) { pendingClicks.Add(pText); }

		/// <summary>Drops clicks no control took; for tests.</summary>
		public static void ClearClicks() { pendingClicks.Clear(); }

		internal static bool TakeClick(string pText)
		{
			if (!enabled || pText == null) {
				return false;
			}
			return pendingClicks.Remove(pText);
		}

		private static int textFieldFrame = -1;
		private static int textFieldCount;
		private static int focusedTextField = -1;

		/// <summary>
		/// A text field, told apart by its place among the frame's text fields. A click queued on its text (a click into
		/// it) gives it the keyboard focus; the focused field takes the characters typed this frame ('\b' deletes one).
		/// </summary>
		internal static string TextField(string pText)
		{
			if (textFieldFrame != Time.frameCount) {
				textFieldFrame = Time.frameCount;
				textFieldCount = 0;
			}
			int id = textFieldCount++;
			if (TakeClick(pText)) {
				focusedTextField = id;
			}
			if (id != focusedTextField || !enabled) {
				return pText;
			}
			string text = pText ?? string.Empty;
			foreach (char c in Input.inputString) {
				if (c == '\b') {
					text = text.Substring(0, System.Math.Max(0, text.Length - 1));
				} else if (c != '\n' && c != '\r') {
					text += c;
				}
			}
			return text;
		}

		public static void Label(Rect pPosition, string pText) { }
		public static bool Button(Rect pPosition, string pText) { return TakeClick(pText); }

		public static int SelectionGrid(Rect pPosition, int pSelected, string[] pTexts, int pColumns) { return SelectionGrid(pPosition, pSelected, pTexts, pColumns, skin.button); }

		public static int SelectionGrid(Rect pPosition, int pSelected, string[] pTexts, int pColumns, GUIStyle pStyle)
		{
			for (int i = 0; i < pTexts.Length; i++) {
				if (TakeClick(pTexts[i])) {
					return i;
				}
			}
			return pSelected;
		}

		/// <summary>Runs the window's contents at once and keeps its rectangle.</summary>
		public static Rect Window(int pId, Rect pClientRect, WindowFunction pFunction, string pText)
		{
			pFunction(pId);
			return pClientRect;
		}

		public static void DragWindow(Rect pPosition) { }

		public static Vector2 BeginScrollView(Rect pPosition, Vector2 pScrollPosition, Rect pViewRect) { return pScrollPosition; }
		public static void EndScrollView() { }
	}

	/// <summary>The automatic-layout GUI; like GUI, clicks come from GUI.Click.</summary>
	public static class GUILayout
	{
		public static GUILayoutOption Width(float pWidth) { return new GUILayoutOption("width", pWidth); }
		public static GUILayoutOption Height(float pHeight) { return new GUILayoutOption("height", pHeight); }
		public static GUILayoutOption ExpandWidth(bool pExpand) { return new GUILayoutOption("expandWidth", pExpand ? 1f : 0f); }

		public static void BeginArea(Rect pScreenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] pOptions) { }
		public static void BeginHorizontal(GUIStyle pStyle, params GUILayoutOption[] pOptions) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] pOptions) { }
		public static void BeginVertical(GUIStyle pStyle, params GUILayoutOption[] pOptions) { }
		public static void EndVertical() { }
		public static void Space(float pPixels) { }
		public static void FlexibleSpace() { }

		public static void Label(string pText, params GUILayoutOption[] pOptions) { }
		public static void Label(string pText, GUIStyle pStyle, params GUILayoutOption[] pOptions) { }
		public static bool Button(string pText, params GUILayoutOption[] pOptions) { return GUI.TakeClick(pText); }
		public static bool Button(string pText, GUIStyle pStyle, params GUILayoutOption[] pOptions) { return GUI.TakeClick(pText); }
		public static string TextField(string pText, params GUILayoutOption[] pOptions) { return GUI.TextField(pText); }
		public static string TextField(string pText, GUIStyle pStyle, params GUILayoutOption[] pOptions) { return GUI.TextField(pText); }
		public static bool Toggle(bool pValue, string pText, params GUILayoutOption[] pOptions) { return GUI.TakeClick(pText) ? !pValue : pValue; }
	}

	public class GUIElement : Behaviour
	{
	}

	/// <summary>Screen text; the text is held.</summary>
	public class GUIText : GUIElement
	{
		public string text { get; set; }
	}

	/// <summary>Low-level drawing; calls are accepted and nothing is drawn.</summary>
	public static class GL
	{
		public const int TRIANGLES = 4;
		public const int TRIANGLE_STRIP = 5;
		public const int QUADS = 7;
		public const int LINES = 1;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void Begin(int pMode) { }
		public static void End() { }
		public static void Color(Color pColor) { }
		public static void Vertex3(float pX, float pY, float pZ) { }
		public static void Clear(bool pClearDepth, bool pClearColor, Color pBackgroundColor) { }
	}

	/// <summary>Editor drawing helpers; colour and matrix are held, shapes are not drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawCube(Vector3 pCenter, Vector3 pSize) { }
		public static void DrawWireCube(Vector3 pCenter, Vector3 pSize) { }
		public static void DrawLine(Vector3 pFrom, Vector3 pTo) { }
		public static void DrawSphere(Vector3 pCenter, float pRadius) { }
	}
}
