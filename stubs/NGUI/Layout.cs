// Replacement for the NGUI widget library: layouts (UIGrid, UITable) and scrolling (UIScrollView, UIDragScrollView, SpringPanel).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out in cells of a fixed size, line by line.
/// </summary>
public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	/// <summary>Cells on one line before the next line starts; 0 = a single line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Inactive children take no cell.</summary>
	public bool hideInactive = true;
	public bool keepWithinPanel = false;

	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;

	/// <summary>Set to lay out again at the next update.</summary>
	public bool repositionNow = false;

	protected bool mReposition = false;
	bool mStarted;

	protected virtual void Start()
	{
		mStarted = true;
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>The children of pParent in order, the inactive ones left out when pHideInactive is set.</summary>
	internal static List<Transform> Children(Transform pParent, bool pHideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < pParent.childCount; ++i)
		{
			Transform t = pParent.GetChild(i);
			if (!pHideInactive || (t != null && t.gameObject.activeSelf)) list.Add(t);
		}
		return list;
	}

	/// <summary>The children that take cells, in layout order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = Children(transform, hideInactive);
		switch (sorting)
		{
			case Sorting.Alphabetic: StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name)); break;
			case Sorting.Horizontal: StableSort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
			case Sorting.Vertical: StableSort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
			case Sorting.Custom: if (onCustomSort != null) StableSort(list, onCustomSort); break;
		}
		return list;
	}

	internal static void StableSort(List<Transform> list, Comparison<Transform> comparison)
	{
		List<KeyValuePair<int, Transform>> keyed = new List<KeyValuePair<int, Transform>>();
		for (int i = 0; i < list.Count; ++i) keyed.Add(new KeyValuePair<int, Transform>(i, list[i]));
		keyed.Sort((a, b) =>
		{
			int c = comparison(a.Value, b.Value);
			return c != 0 ? c : a.Key.CompareTo(b.Key);
		});
		for (int i = 0; i < list.Count; ++i) list[i] = keyed[i].Value;
	}

	/// <summary>
	/// Places the children: cell (x, y) is at (x * cellWidth, -y * cellHeight), lines wrapping
	/// after maxPerLine cells, the whole block shifted by the pivot. Then runs onReposition.
	/// </summary>
	public virtual void Reposition()
	{
		mReposition = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		if (pivot != UIWidget.Pivot.TopLeft && list.Count > 0)
		{
			float w = arrangement == Arrangement.Horizontal ? maxX * cellWidth : maxY * cellWidth;
			float h = arrangement == Arrangement.Horizontal ? maxY * cellHeight : maxX * cellHeight;
			Vector2 po = PivotOffset(pivot);
			float fx = Mathf.Lerp(0f, w, po.x);
			float fy = Mathf.Lerp(-h, 0f, po.y);
			for (int i = 0; i < list.Count; ++i)
			{
				Vector3 p = list[i].localPosition;
				list[i].localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
			}
		}

		if (onReposition != null) onReposition();
	}

	internal static Vector2 PivotOffset(UIWidget.Pivot pivot)
	{
		float x = 0.5f, y = 0.5f;
		if (pivot == UIWidget.Pivot.TopLeft || pivot == UIWidget.Pivot.Left || pivot == UIWidget.Pivot.BottomLeft) x = 0f;
		else if (pivot == UIWidget.Pivot.TopRight || pivot == UIWidget.Pivot.Right || pivot == UIWidget.Pivot.BottomRight) x = 1f;
		if (pivot == UIWidget.Pivot.TopLeft || pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.TopRight) y = 1f;
		else if (pivot == UIWidget.Pivot.BottomLeft || pivot == UIWidget.Pivot.Bottom || pivot == UIWidget.Pivot.BottomRight) y = 0f;
		return new Vector2(x, y);
	}
}

/// <summary>
/// Lays its children out in a table whose cells take the size of their content (the widgets
/// below each child), with padding around each cell.
/// </summary>
public class UITable : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Direction
	{
		Down,
		Up,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	/// <summary>Cells per row; 0 = a single row.</summary>
	public int columns = 0;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public Vector2 padding = Vector2.zero;
	public OnReposition onReposition;
	public Comparison<Transform> onCustomSort;
	public bool repositionNow = false;

	protected virtual void Start() { Reposition(); }

	protected virtual void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = UIGrid.Children(transform, hideInactive);
		switch (sorting)
		{
			case Sorting.Alphabetic: UIGrid.StableSort(list, (a, b) => string.CompareOrdinal(a.name, b.name)); break;
			case Sorting.Horizontal: UIGrid.StableSort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
			case Sorting.Vertical: UIGrid.StableSort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
			case Sorting.Custom: if (onCustomSort != null) UIGrid.StableSort(list, onCustomSort); break;
		}
		return list;
	}

	/// <summary>
	/// Places the children: column width = widest cell of the column, row height = tallest cell
	/// of the row, rows going down (or up). Then runs onReposition.
	/// </summary>
	public virtual void Reposition()
	{
		List<Transform> children = GetChildList();
		int count = children.Count;
		if (count == 0)
		{
			if (onReposition != null) onReposition();
			return;
		}
		int cols = columns > 0 ? columns : count;
		int rows = (count + cols - 1) / cols;
		Vector4[] bounds = new Vector4[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < count; ++i)
		{
			Vector4 b;
			if (!NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i], out b)) b = Vector4.zero;
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.z - b.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.w - b.y);
		}

		float yOffset = 0f;
		for (int row = 0; row < rows; ++row)
		{
			float xOffset = 0f;
			for (int col = 0; col < cols; ++col)
			{
				int i = row * cols + col;
				if (i >= count) break;
				Vector4 b = bounds[i];
				Transform t = children[i];
				float px = xOffset + padding.x - b.x;
				float py = direction == Direction.Down
					? -(yOffset + padding.y) - b.w
					: yOffset + padding.y - b.y;
				t.localPosition = new Vector3(px, py, t.localPosition.z);
				xOffset += colWidth[col] + padding.x * 2f;
			}
			yOffset += rowHeight[row] + padding.y * 2f;
		}

		if (onReposition != null) onReposition();
	}
}

/// <summary>
/// Scrolls the content of a clipped panel: the panel's object moves and its clip offset moves
/// the other way, so the clipped window stays put on screen while the content slides.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring,
	}

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public float scrollWheelFactor = 0.25f;
	/// <summary>Drag amount (0..1 on each axis; y 0 = top) that ResetPosition goes to.</summary>
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	public OnDragFinished onDragFinished;
	public delegate void OnDragFinished();

	UIPanel mPanel;
	bool mPressed;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public bool isDragging { get { return mPressed; } }

	/// <summary>Content rectangle (xMin, yMin, xMax, yMax) in the panel's space.</summary>
	public Vector4 ContentRect()
	{
		Vector4 r;
		NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out r);
		return r;
	}

	bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); } }
	bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); } }

	/// <summary>The visible window (xMin, yMin, xMax, yMax) in the panel's space.</summary>
	Vector4 ClipRect()
	{
		UIPanel p = panel;
		if (p == null) return Vector4.zero;
		Vector4 c = p.finalClipRegion;
		float hw = c.z * 0.5f, hh = c.w * 0.5f;
		return new Vector4(c.x - hw, c.y - hh, c.x + hw, c.y + hh);
	}

	/// <summary>Moves the content by <paramref name="relative"/> in the panel's space.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
		UpdateScrollbars(false);
	}

	/// <summary>Moves the content by a world-space offset.</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		Transform parent = transform.parent;
		Vector3 s = parent != null ? parent.lossyScale : Vector3.one;
		MoveRelative(new Vector3(s.x != 0f ? absolute.x / s.x : 0f, s.y != 0f ? absolute.y / s.y : 0f, 0f));
	}

	/// <summary>
	/// Scrolls so that the window sits at the given share of the content: x 0 = left edges
	/// together, 1 = right edges together; y 0 = top edges together, 1 = bottom edges together.
	/// </summary>
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Vector4 b = ContentRect();
		Vector4 clip = ClipRect();
		float w = clip.z - clip.x, h = clip.w - clip.y;
		float shiftX = 0f, shiftY = 0f;
		if (canMoveHorizontally)
		{
			float wantedMin = Mathf.Lerp(b.x, b.z - w, x);
			shiftX = wantedMin - clip.x;
		}
		if (canMoveVertically)
		{
			float wantedMax = Mathf.Lerp(b.w, b.y + h, y);
			shiftY = wantedMax - clip.w;
		}
		transform.localPosition -= new Vector3(shiftX, shiftY, 0f);
		Vector2 co = p.clipOffset;
		co.x += shiftX;
		co.y += shiftY;
		p.clipOffset = co;
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Goes to <see cref="relativePositionOnReset"/>.</summary>
	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		UpdateScrollbars(false);
	}

	/// <summary>Where the window is in the content, as SetDragAmount takes it.</summary>
	public Vector2 GetDragAmount()
	{
		Vector4 b = ContentRect();
		Vector4 clip = ClipRect();
		float w = clip.z - clip.x, h = clip.w - clip.y;
		float rangeX = (b.z - w) - b.x;
		float rangeY = (b.y + h) - b.w;
		float x = Mathf.Abs(rangeX) > 0.001f ? (clip.x - b.x) / rangeX : 0f;
		float y = Mathf.Abs(rangeY) > 0.001f ? (clip.w - b.w) / rangeY : 0f;
		return new Vector2(x, y);
	}

	/// <summary>Sets the scroll bars to the current position.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (horizontalScrollBar == null && verticalScrollBar == null) return;
		Vector2 amount = GetDragAmount();
		if (horizontalScrollBar != null) horizontalScrollBar.value = Mathf.Clamp01(amount.x);
		if (verticalScrollBar != null) verticalScrollBar.value = Mathf.Clamp01(amount.y);
	}

	/// <summary>Pulls the content back inside the window when dragged past its edge.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Vector4 b = ContentRect();
		Vector4 clip = ClipRect();
		float dx = 0f, dy = 0f;
		if (canMoveHorizontally)
		{
			if (b.z - b.x <= clip.z - clip.x) dx = 0f;
			else if (b.x > clip.x) dx = clip.x - b.x;
			else if (b.z < clip.z) dx = clip.z - b.z;
		}
		if (canMoveVertically)
		{
			if (b.w - b.y <= clip.w - clip.y) dy = clip.w - b.w;
			else if (b.w < clip.w) dy = clip.w - b.w;
			else if (b.y > clip.y) dy = clip.y - b.y;
		}
		if (Mathf.Abs(dx) < 0.001f && Mathf.Abs(dy) < 0.001f) return false;
		MoveRelative(new Vector3(dx, dy, 0f));
		return true;
	}

	/// <summary>Moves the content by a drag of <paramref name="delta"/> screen pixels along the allowed axes.</summary>
	public void Drag(Vector2 delta)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		float adjust = root != null ? root.pixelSizeAdjustment : 1f;
		Vector3 move = Vector3.zero;
		if (movement == Movement.Custom) move = new Vector3(delta.x * customMovement.x, delta.y * customMovement.y, 0f);
		else
		{
			if (canMoveHorizontally) move.x = delta.x;
			if (canMoveVertically) move.y = delta.y;
		}
		MoveRelative(move * adjust);
	}

	public void Press(bool pressed)
	{
		mPressed = pressed;
		if (!pressed)
		{
			if (restrictWithinPanel && panel != null && panel.hasClipping) RestrictWithinBounds(true);
			if (onDragFinished != null) onDragFinished();
		}
	}

	public void Scroll(float delta)
	{
		if (canMoveVertically) Drag(new Vector2(0f, -delta * scrollWheelFactor * 100f));
		else if (canMoveHorizontally) Drag(new Vector2(delta * scrollWheelFactor * 100f, 0f));
	}
}

/// <summary>
/// Passes the drags and presses its object receives on to a scroll view.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Drag(delta);
	}

	void OnScroll(float delta)
	{
		if (scrollView != null && enabled && gameObject.activeInHierarchy) scrollView.Scroll(delta);
	}
}

/// <summary>
/// Springs a scrolled panel to a position over a few frames, keeping its clip offset in step.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;
	UIScrollView mDrag;

	void Awake()
	{
		mPanel = GetComponent<UIPanel>();
		mDrag = GetComponent<UIScrollView>();
	}

	void Update()
	{
		Advance(RealTime.deltaTime);
	}

	/// <summary>One step of the spring; arriving within 0.1 units snaps, stops and runs onFinished.</summary>
	public void Advance(float delta)
	{
		Transform trans = transform;
		Vector3 before = trans.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		trans.localPosition = after;

		Vector3 offset = after - before;
		if (mPanel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			mPanel.clipOffset = co;
		}
		if (mDrag != null) mDrag.UpdateScrollbars(false);

		if (done)
		{
			enabled = false;
			if (onFinished != null)
			{
				current = this;
				onFinished();
				current = null;
			}
		}
	}

	/// <summary>Starts (or restarts) the spring on <paramref name="go"/> toward <paramref name="pos"/>.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
