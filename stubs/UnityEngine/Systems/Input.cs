// Stand-in for the Unity engine: Input (keys, mouse buttons, axes, touches, accelerometer), Touch, TouchPhase and KeyCode,
// fed by the host or a test through the Simulate* members and settable properties; the per-frame edges clear at EndFrame.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Keys the game and its libraries ask about.</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Delete = 127,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323, Mouse1, Mouse2,
	}

	/// <summary>The stage of one finger's touch.</summary>
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	/// <summary>One finger on the screen.</summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// The input state of the current frame. The host or a test feeds it: SimulateKeyDown/SimulateKeyUp,
	/// SimulateMouseButtonDown/Up, mousePosition, SetAxis, BeginTouch/MoveTouch/EndTouch, acceleration.
	/// A "Down"/"Up" edge, a mouse-axis movement and a touch's Began/Moved/Ended phase fed between frames are seen through
	/// the next frame and until the one after starts (fed during a frame: through the following frame), going by
	/// Time.frameCount, so the frame loop needs no call; EndFrame ends them at once.
	/// </summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
		/// <summary>Edges and the last frame (Time.frameCount) they are seen in.</summary>
		private static readonly Dictionary<KeyCode, int> downKeys = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<KeyCode, int> upKeys = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly Dictionary<string, int> frameAxes = new Dictionary<string, int>();
		private static readonly List<Touch> touchList = new List<Touch>();
		private static readonly List<int> touchPhaseUntil = new List<int>();
		private static int lastFrameSeen;
		/// <summary>The characters typed and the last frame (Time.frameCount) they are seen in.</summary>
		private static string typed = string.Empty;
		private static int typedUntil;

		/// <summary>Axes that are movements of one frame.</summary>
		private static readonly string[] movementAxes = { "Mouse X", "Mouse Y", "Mouse ScrollWheel" };

		public static Vector3 mousePosition { get; set; }
		public static bool mousePresent { get; set; } = true;
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);

		/// <summary>The characters typed this frame ('\b' a backspace, '\n' a return).</summary>
		public static string inputString { get { Expire(); return typed; } }

		public static int touchCount { get { Expire(); return touchList.Count; } }
		public static Touch[] touches { get { Expire(); return touchList.ToArray(); } }

		public static bool GetKey(KeyCode pKey) { return heldKeys.Contains(pKey); }
		public static bool GetKeyDown(KeyCode pKey) { Expire(); return downKeys.ContainsKey(pKey); }
		public static bool GetKeyUp(KeyCode pKey) { Expire(); return upKeys.ContainsKey(pKey); }

		public static bool GetMouseButton(int pButton) { return GetKey(KeyCode.Mouse0 + pButton); }
		public static bool GetMouseButtonDown(int pButton) { return GetKeyDown(KeyCode.Mouse0 + pButton); }
		public static bool GetMouseButtonUp(int pButton) { return GetKeyUp(KeyCode.Mouse0 + pButton); }

		public static float GetAxis(string pAxisName)
		{
			Expire();
			float value;
			return axes.TryGetValue(pAxisName, out value) ? value : 0f;
		}

		public static Touch GetTouch(int pIndex) { Expire(); return touchList[pIndex]; }

		/// <summary>Sets every axis back to 0 and lets go of every key and button.</summary>
		public static void ResetInputAxes()
		{
			axes.Clear();
			frameAxes.Clear();
			heldKeys.Clear();
			downKeys.Clear();
			upKeys.Clear();
		}

		// ---- feeding (host and tests) ----

		/// <summary>Presses a key (or a mouse button as KeyCode.Mouse0+n): held from now, "down" for one frame.</summary>
		public static void SimulateKeyDown(KeyCode pKey)
		{
			Expire();
			if (heldKeys.Add(pKey)) {
				downKeys[pKey] = Time.frameCount + 1;
			}
		}

		/// <summary>Lets go of a key: not held from now, "up" for one frame.</summary>
		public static void SimulateKeyUp(KeyCode pKey)
		{
			Expire();
			if (heldKeys.Remove(pKey)) {
				upKeys[pKey] = Time.frameCount + 1;
			}
		}

		/// <summary>Types pText: its characters are inputString for one frame (added to those typed before that frame).</summary>
		public static void SimulateTyping(string pText)
		{
			Expire();
			typed = (typedUntil > Time.frameCount ? typed : string.Empty) + pText;
			typedUntil = Time.frameCount + 1;
		}

		public static void SimulateMouseButtonDown(int pButton) { SimulateKeyDown(KeyCode.Mouse0 + pButton); }
		public static void SimulateMouseButtonUp(int pButton) { SimulateKeyUp(KeyCode.Mouse0 + pButton); }

		/// <summary>Sets an axis ("Horizontal", "Mouse X", "Mouse ScrollWheel"...). Mouse axes go back to 0 after one frame.</summary>
		public static void SetAxis(string pAxisName, float pValue)
		{
			Expire();
			axes[pAxisName] = pValue;
			if (System.Array.IndexOf(movementAxes, pAxisName) >= 0) {
				frameAxes[pAxisName] = Time.frameCount + 1;
			}
		}

		/// <summary>Puts a finger down at a screen point; phase Began for one frame, then Stationary.</summary>
		public static void BeginTouch(int pFingerId, Vector2 pPosition)
		{
			Expire();
			Touch touch = new Touch { fingerId = pFingerId, position = pPosition, deltaPosition = Vector2.zero, tapCount = 1, phase = TouchPhase.Began };
			int index = IndexOfFinger(pFingerId);
			if (index < 0) {
				touchList.Add(touch);
				touchPhaseUntil.Add(Time.frameCount + 1);
			} else {
				touchList[index] = touch;
				touchPhaseUntil[index] = Time.frameCount + 1;
			}
		}

		/// <summary>Moves a finger that is down; phase Moved with the delta for one frame.</summary>
		public static void MoveTouch(int pFingerId, Vector2 pPosition)
		{
			Expire();
			int index = IndexOfFinger(pFingerId);
			if (index < 0) {
				return;
			}
			Touch touch = touchList[index];
			// Fed again before the frame that sees the last phase has started: the moves add up in that one frame.
			bool sameFrame = touchPhaseUntil[index] > Time.frameCount;
			touch.deltaPosition = (sameFrame ? touch.deltaPosition : Vector2.zero) + (pPosition - touch.position);
			touch.position = pPosition;
			if (!sameFrame || touch.phase != TouchPhase.Began) {
				touch.phase = TouchPhase.Moved;
			}
			touchList[index] = touch;
			touchPhaseUntil[index] = Time.frameCount + 1;
		}

		/// <summary>Lifts a finger; phase Ended for one frame, then gone.</summary>
		public static void EndTouch(int pFingerId)
		{
			Expire();
			int index = IndexOfFinger(pFingerId);
			if (index < 0) {
				return;
			}
			Touch touch = touchList[index];
			touch.phase = TouchPhase.Ended;
			touchList[index] = touch;
			touchPhaseUntil[index] = Time.frameCount + 1;
		}

		/// <summary>Ends every edge, mouse movement and touch phase now, as the end of a frame does.</summary>
		public static void EndFrame()
		{
			Expire(int.MaxValue);
		}

		/// <summary>Back to the start state (no keys, touches or axes; mouse at 0; defaults); for tests.</summary>
		public static void Reset()
		{
			ResetInputAxes();
			touchList.Clear();
			touchPhaseUntil.Clear();
			mousePosition = Vector3.zero;
			mousePresent = true;
			multiTouchEnabled = false;
			acceleration = new Vector3(0f, 0f, -1f);
			lastFrameSeen = Time.frameCount;
		}

		private static void Expire()
		{
			int frame = Time.frameCount;
			// The clock was reset (tests): whatever was fed before belongs to another run.
			int now = frame < lastFrameSeen ? int.MaxValue : frame;
			lastFrameSeen = frame;
			Expire(now);
		}

		/// <summary>Drops what was to be seen only up to a frame before pFrame.</summary>
		private static void Expire(int pFrame)
		{
			RemoveBefore(downKeys, pFrame);
			if (typedUntil < pFrame) {
				typed = string.Empty;
			}
			RemoveBefore(upKeys, pFrame);
			foreach (KeyValuePair<string, int> pair in new List<KeyValuePair<string, int>>(frameAxes)) {
				if (pair.Value < pFrame) {
					frameAxes.Remove(pair.Key);
					axes.Remove(pair.Key);
				}
			}
			for (int i = touchList.Count - 1; i >= 0; i--) {
				if (touchPhaseUntil[i] >= pFrame) {
					continue;
				}
				Touch touch = touchList[i];
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
					touchList.RemoveAt(i);
					touchPhaseUntil.RemoveAt(i);
					continue;
				}
				touch.phase = TouchPhase.Stationary;
				touch.deltaPosition = Vector2.zero;
				touchList[i] = touch;
				touchPhaseUntil[i] = int.MaxValue;
			}
		}

		private static void RemoveBefore(Dictionary<KeyCode, int> pEdges, int pFrame)
		{
			foreach (KeyValuePair<KeyCode, int> pair in new List<KeyValuePair<KeyCode, int>>(pEdges)) {
				if (pair.Value < pFrame) {
					pEdges.Remove(pair.Key);
				}
			}
		}

		private static int IndexOfFinger(int pFingerId)
		{
			for (int i = 0; i < touchList.Count; i++) {
				if (touchList[i].fingerId == pFingerId) {
					return i;
				}
			}
			return -1;
		}
	}
}
