// Replacement for the NGUI widget library: the helper types (BetterList, NGUIMath, NGUIText, NGUITools, RealTime).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A growable array whose backing buffer and count are public, so callers can index it without a
/// copy.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer = new T[8];
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
		buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index < 0) return false;
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size) return;
		--size;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public int IndexOf(T item)
	{
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i)
			if (comparer.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Contains(T item) { return IndexOf(item) >= 0; }

	public void Clear()
	{
		Array.Clear(buffer, 0, size);
		size = 0;
	}

	public T[] ToArray()
	{
		T[] result = new T[size];
		Array.Copy(buffer, result, size);
		return result;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

/// <summary>
/// Math helpers of the widget library.
/// </summary>
public static class NGUIMath
{
	/// <summary>
	/// Moves <paramref name="from"/> toward <paramref name="to"/> like a critically damped spring:
	/// the share of the gap closed in one step is 1 - e^(-strength * deltaTime), so the result
	/// does not depend on how the time is split into frames.
	/// </summary>
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return Mathf.Lerp(from, to, SpringFactor(strength, deltaTime));
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, SpringFactor(strength, deltaTime));
	}

	public static float SpringFactor(float strength, float deltaTime)
	{
		if (deltaTime <= 0f) return 0f;
		return 1f - (float)Math.Exp(-strength * deltaTime);
	}

	/// <summary>
	/// Position of <paramref name="child"/> in the space of <paramref name="root"/>, following local
	/// positions and scales up the parent chain (rotations are not used by the screens).
	/// </summary>
	public static Vector3 RelativePosition(Transform root, Transform child)
	{
		Vector3 pos = Vector3.zero;
		Transform t = child;
		while (t != null && t != root)
		{
			Vector3 s = t.localScale;
			pos = new Vector3(pos.x * s.x, pos.y * s.y, pos.z * s.z) + t.localPosition;
			t = t.parent;
		}
		return pos;
	}

	/// <summary>
	/// Rectangle (xMin, yMin, xMax, yMax) covered by the active widgets under <paramref name="content"/>,
	/// in the space of <paramref name="root"/>. False when there is no widget.
	/// </summary>
	public static bool CalculateRelativeWidgetBounds(Transform root, Transform content, out Vector4 rect)
	{
		rect = Vector4.zero;
		bool found = false;
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>(false);
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!w.enabled) continue;
			Vector3 pos = RelativePosition(root, w.cachedTransform);
			Vector4 r = w.LocalRect();
			Vector3 s = AccumulatedScale(root, w.cachedTransform);
			Vector4 wr = new Vector4(pos.x + r.x * s.x, pos.y + r.y * s.y, pos.x + r.z * s.x, pos.y + r.w * s.y);
			if (!found) { rect = wr; found = true; }
			else rect = new Vector4(Mathf.Min(rect.x, wr.x), Mathf.Min(rect.y, wr.y), Mathf.Max(rect.z, wr.z), Mathf.Max(rect.w, wr.w));
		}
		return found;
	}

	static Vector3 AccumulatedScale(Transform root, Transform child)
	{
		Vector3 s = Vector3.one;
		Transform t = child;
		while (t != null && t != root)
		{
			s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
			t = t.parent;
		}
		return s;
	}
}

/// <summary>
/// Text settings shared by the labels.
/// </summary>
public static class NGUIText
{
	/// <summary>The font labels print with when none is given.</summary>
	public static UIFont bitmapFont;
}

/// <summary>
/// A bitmap font; kept by reference only (nothing is drawn).
/// </summary>
public class UIFont : MonoBehaviour
{
	public int defaultSize = 16;
}

/// <summary>
/// Time that runs while the game's time scale is 0 (paused screens still animate).
/// </summary>
public class RealTime : MonoBehaviour
{
	/// <summary>Seconds since start-up, not scaled.</summary>
	public static float time { get { return Time.unscaledTime; } }

	/// <summary>The frame's delta without the time scale.</summary>
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

/// <summary>
/// Helpers to add, find, activate and destroy the objects of a screen.
/// </summary>
public static class NGUITools
{
	/// <summary>An empty child object under <paramref name="parent"/> (a new root object for null).</summary>
	public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }

	public static GameObject AddChild(GameObject parent, bool undo)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>A clone of <paramref name="prefab"/> under <paramref name="parent"/>, with the parent's layer and a reset local transform.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	/// <summary>A new child object named after <typeparamref name="T"/>, carrying a T.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component { return AddChild<T>(parent, true); }

	public static T AddChild<T>(GameObject parent, bool undo) where T : Component
	{
		GameObject go = AddChild(parent, undo);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>The T on <paramref name="go"/>, added when missing.</summary>
	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	/// <summary>Destroys an object; a game object first leaves its parent so layouts stop counting it at once.</summary>
	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	public static void DestroyImmediate(UnityEngine.Object obj)
	{
		if (obj != null) UnityEngine.Object.DestroyImmediate(obj);
	}

	/// <summary>Every T whose behaviour is enabled and whose object is active in the hierarchy.</summary>
	public static T[] FindActive<T>() where T : Component
	{
		T[] all = UnityEngine.Object.FindObjectsOfType<T>();
		List<T> result = new List<T>();
		foreach (T comp in all)
		{
			if (comp == null) continue;
			Behaviour b = comp as Behaviour;
			if (b != null && !b.enabled) continue;
			if (comp.gameObject.activeInHierarchy) result.Add(comp);
		}
		return result.ToArray();
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		while (trans != null)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null) return comp;
			trans = trans.parent;
		}
		return null;
	}

	public static GameObject GetRoot(GameObject go)
	{
		if (go == null) return null;
		Transform t = go.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// Turns an object on or off. Turning on keeps the on/off choice made among its children (a menu
	/// shows the one part chosen for it); only an object whose children are all off has them turned
	/// on too, so a screen part shown this way is wholly visible.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i) if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null && go.activeSelf != state) go.SetActive(state);
	}

	/// <summary>Sounds are not played by the stand-in.</summary>
	public static AudioSource PlaySound(AudioClip clip) { return null; }
}
