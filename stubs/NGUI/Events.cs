// Replacement for the NGUI widget library: event delegates, the event listener and the UI camera that sends input messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback kept in a widget's event list: either a delegate or a method named on a behaviour,
/// found by reflection when it first runs.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCachedCallback;
	MethodInfo mMethod;

	/// <summary>A one-shot delegate leaves its list after it has run once.</summary>
	public bool oneShot = false;

	public EventDelegate() { }

	public EventDelegate(Callback call) { Set(call); }

	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCachedCallback = null; mMethod = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCachedCallback = null; mMethod = null; }
	}

	public bool isValid
	{
		get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	public bool isEnabled
	{
		get
		{
			if (mCachedCallback != null) return true;
			return mTarget != null && mTarget.enabled;
		}
	}

	void Set(Callback call)
	{
		mCachedCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
		mMethodName = call == null ? null : call.Method.Name;
		mMethod = null;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mCachedCallback = null;
		mMethod = null;
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>
	/// Runs the callback. A named method is looked up on the target's class and its bases (any
	/// access); parameters it declares get their default values. False when nothing could run.
	/// </summary>
	public bool Execute()
	{
		if (mCachedCallback != null)
		{
			mCachedCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		if (mMethod == null) mMethod = FindMethod(mTarget.GetType(), mMethodName);
		if (mMethod == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}
		ParameterInfo[] pars = mMethod.GetParameters();
		object[] args = new object[pars.Length];
		for (int i = 0; i < pars.Length; ++i)
		{
			Type pt = pars[i].ParameterType;
			args[i] = pars[i].HasDefaultValue ? pars[i].DefaultValue : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
		}
		mMethod.Invoke(mTarget, args);
		return true;
	}

	static MethodInfo FindMethod(Type type, string name)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo best = null;
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != name) continue;
				if (best == null || m.GetParameters().Length < best.GetParameters().Length) best = m;
			}
			if (best != null) return best;
		}
		return null;
	}

	public void Clear()
	{
		mTarget = null;
		mMethodName = null;
		mCachedCallback = null;
		mMethod = null;
	}

	bool Matches(Callback callback)
	{
		return mCachedCallback != null && mCachedCallback.Equals(callback);
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return !isValid;
		Callback cb = obj as Callback;
		if (cb != null) return Matches(cb);
		EventDelegate other = obj as EventDelegate;
		if (other == null) return false;
		if (ReferenceEquals(this, other)) return true;
		if (mCachedCallback != null || other.mCachedCallback != null)
			return mCachedCallback != null && mCachedCallback.Equals(other.mCachedCallback);
		return mTarget == other.mTarget && mMethodName == other.mMethodName;
	}

	public override int GetHashCode()
	{
		return mMethodName == null ? 0 : mMethodName.GetHashCode();
	}

	public override string ToString()
	{
		if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
		return mMethodName ?? "[delegate]";
	}

	/// <summary>
	/// Runs every delegate of the list in order. Delegates may change the list while it runs
	/// (remove themselves, clear it); one-shot delegates are removed after running.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		int i = 0;
		while (i < list.Count)
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				list.RemoveAt(i);
				continue;
			}
			del.Execute();
			if (i >= list.Count) break;
			if (!ReferenceEquals(list[i], del)) continue;
			if (del.oneShot)
			{
				list.RemoveAt(i);
				continue;
			}
			++i;
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list)
			if (del != null && del.isValid) return true;
		return false;
	}

	/// <summary>Replaces the list's content with the one callback.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	/// <summary>Adds the callback unless the list already holds it.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Matches(callback)) return existing;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate existing in list)
			if (existing != null && existing.Equals(ev)) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Matches(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(ev))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}

/// <summary>
/// Turns the input messages an object receives (OnClick, OnPress, OnDrag ...) into delegate
/// calls, for code that wants to listen without a script of its own on the object.
/// </summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);

	public object parameter;

	public VoidDelegate onSubmit;
	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public FloatDelegate onScroll;
	public VectorDelegate onDrag;
	public ObjectDelegate onDrop;

	void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
	void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }

	/// <summary>The listener of <paramref name="go"/>, added when missing.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>
/// Sends the input messages (OnPress, OnDrag, OnClick, OnHover ...) to the objects whose colliders
/// are under the pointer, found by a raycast through the cameras that carry a UICamera. The
/// first enabled UICamera reads the mouse each frame; <see cref="Notify"/> sends a message
/// directly (the way code and tests "click" an object).
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>Every enabled UI camera, the deepest drawn first.</summary>
	public static List<UICamera> list = new List<UICamera>();

	/// <summary>The last raycast hit that found an object.</summary>
	public static RaycastHit lastHit;
	/// <summary>The screen position of the last pointer event.</summary>
	public static Vector2 lastTouchPosition = Vector2.zero;
	/// <summary>The camera sending the current event.</summary>
	public static UICamera current;
	public static Camera currentCamera;
	/// <summary>The object under the pointer, the one pressed and the one selected.</summary>
	public static GameObject hoveredObject;
	public static GameObject pressedObject;
	public static GameObject selectedObject;
	/// <summary>True while the pressed object is being dragged.</summary>
	public static bool isDragging;

	/// <summary>Layers whose colliders receive events.</summary>
	public LayerMask eventReceiverMask = -1;
	public bool useMouse = true;
	/// <summary>Screen pixels the pointer must move before a press becomes a drag (and stops being a click).</summary>
	public float mouseDragThreshold = 4f;
	public float rangeDistance = -1f;

	Camera mCam;
	Vector2 mPressPosition;
	Vector2 mLastPosition;
	bool mDragStarted;
	bool mWasDown;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	/// <summary>The UI camera that reads input.</summary>
	public static UICamera eventHandler { get { return list.Count > 0 ? list[0] : null; } }

	/// <summary>Sends <paramref name="funcName"/> to every script on an active object.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
		list.Sort((a, b) =>
		{
			float da = a.cachedCamera != null ? a.cachedCamera.depth : 0f;
			float db = b.cachedCamera != null ? b.cachedCamera.depth : 0f;
			return db.CompareTo(da);
		});
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	/// <summary>
	/// The object under screen point <paramref name="pos"/>: the nearest hit of the first UI camera
	/// (deepest drawn first) whose ray hits a collider on its event layers. Sets lastHit.
	/// </summary>
	public static bool Raycast(Vector3 pos, out GameObject hitObject)
	{
		hitObject = null;
		for (int i = 0; i < list.Count; ++i)
		{
			UICamera cam = list[i];
			if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy) continue;
			Camera c = cam.cachedCamera;
			if (c == null) continue;
			Ray ray = c.ScreenPointToRay(pos);
			int mask = c.cullingMask & (int)cam.eventReceiverMask;
			float dist = cam.rangeDistance > 0f ? cam.rangeDistance : c.farClipPlane - c.nearClipPlane;
			if (dist <= 0f) dist = float.MaxValue;
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, dist, mask))
			{
				lastHit = hit;
				currentCamera = c;
				hitObject = hit.collider.gameObject;
				return true;
			}
		}
		return false;
	}

	protected virtual void Update()
	{
		if (eventHandler != this || !useMouse) return;
		current = this;
		try { ProcessMouse(); }
		finally { current = null; }
	}

	void ProcessMouse()
	{
		Vector2 pos = Input.mousePosition;
		lastTouchPosition = pos;
		bool down = Input.GetMouseButton(0);
		bool pressedNow = down && !mWasDown;
		bool releasedNow = !down && mWasDown;
		mWasDown = down;

		if (pressedNow)
		{
			GameObject go;
			Raycast(pos, out go);
			pressedObject = go;
			mPressPosition = pos;
			mLastPosition = pos;
			mDragStarted = false;
			isDragging = false;
			if (go != null)
			{
				if (selectedObject != go)
				{
					if (selectedObject != null) Notify(selectedObject, "OnSelect", false);
					selectedObject = go;
					Notify(go, "OnSelect", true);
				}
				Notify(go, "OnPress", true);
			}
		}
		else if (down && pressedObject != null)
		{
			Vector2 delta = pos - mLastPosition;
			if (!mDragStarted && (pos - mPressPosition).magnitude > mouseDragThreshold)
			{
				mDragStarted = true;
				isDragging = true;
				delta = pos - mPressPosition;
			}
			if (mDragStarted && delta.sqrMagnitude > 0f) Notify(pressedObject, "OnDrag", delta);
			mLastPosition = pos;
		}

		if (releasedNow && pressedObject != null)
		{
			GameObject go = pressedObject;
			pressedObject = null;
			Notify(go, "OnPress", false);
			GameObject under;
			Raycast(pos, out under);
			if (!mDragStarted && under == go) Notify(go, "OnClick", null);
			isDragging = false;
			mDragStarted = false;
		}
		else if (!down)
		{
			GameObject go;
			Raycast(pos, out go);
			if (go != hoveredObject)
			{
				if (hoveredObject != null) Notify(hoveredObject, "OnHover", false);
				hoveredObject = go;
				if (go != null) Notify(go, "OnHover", true);
			}
		}

		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0f && hoveredObject != null) Notify(hoveredObject, "OnScroll", scroll);
	}
}
