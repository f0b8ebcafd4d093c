// Replacement for the NGUI widget library: the drawable widgets (UIRect, UIWidget, UISprite, UILabel, UITexture), panels, atlases and the root.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anything that has a rectangle on screen: widgets and panels. Holds the four edge anchors.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>One edge's anchor: the target it follows and the offset from it.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}
}

/// <summary>
/// A rectangle with a size, a pivot, a depth and a colour; the base of sprites, labels and textures.
/// </summary>
public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;

	/// <summary>When set, a box collider on the object follows the widget's size.</summary>
	public bool autoResizeBoxCollider = false;

	/// <summary>Set when something visible changed; cleared when the panel has taken the change.</summary>
	protected bool mChanged = true;

	UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				mChanged = true;
			}
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				mChanged = true;
			}
		}
	}

	/// <summary>Where the pivot sits inside the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			float x = 0.5f, y = 0.5f;
			switch (mPivot)
			{
				case Pivot.TopLeft: case Pivot.Left: case Pivot.BottomLeft: x = 0f; break;
				case Pivot.TopRight: case Pivot.Right: case Pivot.BottomRight: x = 1f; break;
			}
			switch (mPivot)
			{
				case Pivot.TopLeft: case Pivot.Top: case Pivot.TopRight: y = 1f; break;
				case Pivot.BottomLeft: case Pivot.Bottom: case Pivot.BottomRight: y = 0f; break;
			}
			return new Vector2(x, y);
		}
	}

	public virtual int width
	{
		get { return mWidth; }
		set
		{
			int v = Mathf.Max(value, minWidth);
			if (mWidth != v)
			{
				mWidth = v;
				mChanged = true;
				ResizeCollider();
			}
		}
	}

	public virtual int height
	{
		get { return mHeight; }
		set
		{
			int v = Mathf.Max(value, minHeight);
			if (mHeight != v)
			{
				mHeight = v;
				mChanged = true;
				ResizeCollider();
			}
		}
	}

	public virtual int minWidth { get { return 2; } }
	public virtual int minHeight { get { return 2; } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				mChanged = true;
			}
		}
	}

	/// <summary>The panel that draws this widget: the nearest one up the hierarchy.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
		set { mPanel = value; }
	}

	/// <summary>Whether the widget would be drawn: enabled, active, not fully transparent, panel not transparent.</summary>
	public bool isVisible
	{
		get
		{
			if (!enabled || !gameObject.activeInHierarchy || mColor.a < 0.001f) return false;
			UIPanel p = panel;
			return p == null || p.alpha >= 0.001f;
		}
	}

	public bool hasChanged { get { return mChanged; } }

	/// <summary>Rectangle (xMin, yMin, xMax, yMax) in the widget's own space, placed by the pivot.</summary>
	public Vector4 LocalRect()
	{
		Vector2 po = pivotOffset;
		float x0 = -po.x * mWidth;
		float y0 = -po.y * mHeight;
		return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	/// <summary>Leaves the current panel; the next draw finds the panel again.</summary>
	public virtual void RemoveFromPanel()
	{
		mPanel = null;
		mChanged = true;
	}

	/// <summary>Sets the size to the natural size of the content (sprite, texture, text).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
	}

	/// <summary>Fits an attached box collider to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		if (!autoResizeBoxCollider) return;
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 r = LocalRect();
		box.center = new Vector3((r.x + r.z) * 0.5f, (r.y + r.w) * 0.5f, box.center.z);
		box.size = new Vector3(r.z - r.x, r.w - r.y, box.size.z);
	}

	protected virtual void OnEnable()
	{
		mPanel = null;
		mChanged = true;
	}

	protected virtual void OnDisable()
	{
		mPanel = null;
	}
}

/// <summary>
/// Base of the widgets that draw an image: how it is drawn and how much of it is filled.
/// </summary>
public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	protected Type mType = Type.Simple;
	protected FillDirection mFillDirection = FillDirection.Radial360;
	protected float mFillAmount = 1f;
	protected bool mInvert = false;

	public virtual Type type
	{
		get { return mType; }
		set { if (mType != value) { mType = value; MarkAsChanged(); } }
	}

	public FillDirection fillDirection
	{
		get { return mFillDirection; }
		set { if (mFillDirection != value) { mFillDirection = value; MarkAsChanged(); } }
	}

	/// <summary>Share of the image drawn (0..1) for filled sprites.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				MarkAsChanged();
			}
		}
	}

	public bool invert
	{
		get { return mInvert; }
		set { if (mInvert != value) { mInvert = value; MarkAsChanged(); } }
	}
}

/// <summary>
/// One sprite's place in its atlas texture, in pixels.
/// </summary>
[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;

	public UISpriteData() { }

	public UISpriteData(string name, int x, int y, int width, int height)
	{
		this.name = name;
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}
}

/// <summary>
/// A texture holding many sprites, with the list of their places.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	Material material;
	List<UISpriteData> mSprites = new List<UISpriteData>();

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	public Texture texture
	{
		get { return material != null ? material.mainTexture : null; }
	}

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value ?? new List<UISpriteData>(); }
	}

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0; i < mSprites.Count; ++i)
			if (mSprites[i] != null && mSprites[i].name == name) return mSprites[i];
		return null;
	}

	public BetterList<string> GetListOfSprites()
	{
		BetterList<string> list = new BetterList<string>();
		for (int i = 0; i < mSprites.Count; ++i)
			if (mSprites[i] != null && !string.IsNullOrEmpty(mSprites[i].name)) list.Add(mSprites[i].name);
		return list;
	}
}

/// <summary>
/// A widget showing one sprite of an atlas, chosen by name.
/// </summary>
public class UISprite : UIBasicSprite
{
	protected UIAtlas mAtlas;
	protected string mSpriteName;
	bool mGrayscaled = false;

	/// <summary>The atlas entry of the sprite name, looked up again after a change.</summary>
	protected UISpriteData mSprite;
	/// <summary>True once mSprite was looked up for the current name and atlas.</summary>
	protected bool mSpriteSet = false;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				RemoveFromPanel();
				mAtlas = value;
				mSpriteSet = false;
				mSprite = null;
				MarkAsChanged();
			}
		}
	}

	public virtual string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				if (string.IsNullOrEmpty(mSpriteName)) return;
				mSpriteName = "";
				mSprite = null;
				mChanged = true;
				mSpriteSet = false;
			}
			else if (mSpriteName != value)
			{
				mSpriteName = value;
				mSprite = null;
				mChanged = true;
				mSpriteSet = false;
			}
		}
	}

	/// <summary>The sprite drawn in grey, as the game shows used or unavailable items.</summary>
	public bool IsGrayscaled
	{
		get { return mGrayscaled; }
		set
		{
			if (mGrayscaled != value)
			{
				mGrayscaled = value;
				MarkAsChanged();
			}
		}
	}

	public bool isValid { get { return GetAtlasSprite() != null; } }

	public UISpriteData GetAtlasSprite()
	{
		if (!mSpriteSet) mSprite = null;
		if (mSprite == null && mAtlas != null && !string.IsNullOrEmpty(mSpriteName))
		{
			mSprite = mAtlas.GetSprite(mSpriteName);
			mSpriteSet = mSprite != null;
		}
		return mSprite;
	}

	/// <summary>Sets the size to the sprite's size in the atlas.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		if (sp == null) return;
		if (mType == Type.Simple || mType == Type.Filled)
		{
			width = sp.width;
			height = sp.height;
		}
	}
}

/// <summary>
/// A widget showing a whole texture.
/// </summary>
public class UITexture : UIBasicSprite
{
	Texture mTexture;
	Shader mShader;
	Material mMat;
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
		set
		{
			if (mTexture != value)
			{
				RemoveFromPanel();
				mTexture = value;
				MarkAsChanged();
			}
		}
	}

	public Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				RemoveFromPanel();
				mMat = value;
				MarkAsChanged();
			}
		}
	}

	public Shader shader
	{
		get { return mShader != null ? mShader : (mMat != null ? mMat.shader : null); }
		set
		{
			if (mShader != value)
			{
				RemoveFromPanel();
				mShader = value;
				MarkAsChanged();
			}
		}
	}

	public Rect uvRect
	{
		get { return mRect; }
		set { if (mRect != value) { mRect = value; MarkAsChanged(); } }
	}

	/// <summary>Sets the size to the texture's size.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		width = Mathf.RoundToInt(tex.width * mRect.width);
		height = Mathf.RoundToInt(tex.height * mRect.height);
	}
}

/// <summary>
/// A widget printing text. The printed size is worked out from the text, the font size and the
/// overflow rule with a fixed glyph advance (half the font size), as no font is rasterised.
/// </summary>
public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	UIFont mFont;
	Font mTrueTypeFont;
	string mText = "";
	int mFontSize = 16;
	Overflow mOverflow = Overflow.ShrinkContent;
	Effect mEffectStyle = Effect.None;
	Color mEffectColor = Color.black;
	bool mApplyGradient = false;
	Color mGradientTop = Color.white;
	Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	int mMaxLineCount = 0;

	Vector2 mPrintedSize = Vector2.zero;
	bool mPrintedDirty = true;

	public UIFont bitmapFont
	{
		get { return mFont; }
		set { if (mFont != value) { mFont = value; MarkAsChanged(); } }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { if (mTrueTypeFont != value) { mTrueTypeFont = value; MarkAsChanged(); } }
	}

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (mText != v)
			{
				mText = v;
				MarkAsChanged();
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			int v = Mathf.Clamp(value, 0, 256);
			if (mFontSize != v) { mFontSize = v; MarkAsChanged(); }
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { if (mOverflow != value) { mOverflow = value; MarkAsChanged(); } }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { if (mEffectStyle != value) { mEffectStyle = value; MarkAsChanged(); } }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { if (mEffectColor != value) { mEffectColor = value; MarkAsChanged(); } }
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set { if (mApplyGradient != value) { mApplyGradient = value; MarkAsChanged(); } }
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set { if (mGradientTop != value) { mGradientTop = value; MarkAsChanged(); } }
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set { if (mGradientBottom != value) { mGradientBottom = value; MarkAsChanged(); } }
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); MarkAsChanged(); } }
	}

	public override void MarkAsChanged()
	{
		base.MarkAsChanged();
		mPrintedDirty = true;
	}

	public override int width
	{
		get { return base.width; }
		set { base.width = value; mPrintedDirty = true; }
	}

	/// <summary>Size of the printed text in local units.</summary>
	public Vector2 printedSize
	{
		get
		{
			if (mPrintedDirty) ProcessText();
			return mPrintedSize;
		}
	}

	/// <summary>
	/// Works out the printed size. Lines wrap at the widget's width unless the label resizes
	/// freely; ResizeFreely and ResizeHeight change the widget's own size to fit.
	/// </summary>
	public void ProcessText()
	{
		mPrintedDirty = false;
		float advance = mFontSize * 0.5f;
		float lineHeight = mFontSize;
		string plain = StripSymbols(mText);
		string[] lines = plain.Split('\n');
		bool wrap = mOverflow != Overflow.ResizeFreely;
		float maxWidth = 0f;
		int lineCount = 0;
		foreach (string line in lines)
		{
			float w = line.Length * advance;
			int rows = 1;
			if (wrap && mWidth > 0 && w > mWidth)
			{
				int perRow = Mathf.Max(1, Mathf.FloorToInt(mWidth / Mathf.Max(advance, 0.0001f)));
				rows = (line.Length + perRow - 1) / perRow;
				w = Mathf.Min(w, perRow * advance);
			}
			maxWidth = Mathf.Max(maxWidth, w);
			lineCount += rows;
		}
		if (mMaxLineCount > 0) lineCount = Mathf.Min(lineCount, mMaxLineCount);
		float printedHeight = lineCount * lineHeight;

		if (mOverflow == Overflow.ResizeFreely)
		{
			mWidth = Mathf.Max(minWidth, Mathf.CeilToInt(maxWidth));
			mHeight = Mathf.Max(minHeight, Mathf.CeilToInt(printedHeight));
			ResizeCollider();
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			mHeight = Mathf.Max(minHeight, Mathf.CeilToInt(printedHeight));
			ResizeCollider();
		}
		else if (mOverflow == Overflow.ShrinkContent && printedHeight > mHeight && printedHeight > 0f)
		{
			float scale = mHeight / printedHeight;
			maxWidth *= scale;
			printedHeight = mHeight;
		}
		else if (mOverflow == Overflow.ClampContent)
		{
			printedHeight = Mathf.Min(printedHeight, mHeight);
		}
		mPrintedSize = new Vector2(maxWidth, printedHeight);
	}

	/// <summary>The text without colour codes such as [ff0000] and [-].</summary>
	static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0) return text ?? "";
		System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
		for (int i = 0; i < text.Length; ++i)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i);
				if (end > i && IsSymbol(text.Substring(i + 1, end - i - 1)))
				{
					i = end;
					continue;
				}
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}

	static bool IsSymbol(string inner)
	{
		if (inner == "-" || inner == "b" || inner == "/b" || inner == "i" || inner == "/i" || inner == "u" || inner == "/u"
			|| inner == "s" || inner == "/s" || inner == "sub" || inner == "/sub" || inner == "sup" || inner == "/sup" || inner == "c" || inner == "/c")
			return true;
		if (inner.Length != 6 && inner.Length != 8) return false;
		foreach (char c in inner)
			if (!Uri.IsHexDigit(c)) return false;
		return true;
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Overflow old = mOverflow;
		mOverflow = Overflow.ResizeFreely;
		ProcessText();
		mOverflow = old;
		mPrintedDirty = true;
	}
}

/// <summary>
/// Draws the widgets below it: holds their common alpha, depth and the clipping region.
/// </summary>
public class UIPanel : UIRect
{
	public static List<UIPanel> list = new List<UIPanel>();

	float mAlpha = 1f;
	int mDepth = 0;
	UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	Vector2 mClipSoftness = new Vector2(4f, 4f);
	Vector2 mClipOffset = Vector2.zero;

	public int sortingOrder = 0;

	/// <summary>Counts the refreshes, so a caller can see the panel was rebuilt.</summary>
	public int refreshCount { get; private set; }

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				list.Sort((a, b) => a.mDepth.CompareTo(b.mDepth));
			}
		}
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public bool hasClipping
	{
		get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.AlphaClip; }
	}

	/// <summary>Clip rectangle as (centre x, centre y, width, height) before the clip offset.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>The clip rectangle after the offset a scroll view applies.</summary>
	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>The widgets this panel draws (active ones below it, not under a nearer panel).</summary>
	public List<UIWidget> widgets
	{
		get
		{
			List<UIWidget> result = new List<UIWidget>();
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(false))
				if (w.panel == this) result.Add(w);
			return result;
		}
	}

	/// <summary>Takes every widget's change: they are marked as drawn.</summary>
	public void Refresh()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			w.MarkAsChanged();
		refreshCount++;
	}

	protected virtual void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}
}

/// <summary>
/// A batch of geometry drawn by a panel; only its clipping kinds are used.
/// </summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None = 0,
		SoftClip = 3,
		ConstrainButDontClip = 4,
		AlphaClip = 2,
	}
}

/// <summary>
/// The top of a UI hierarchy: scales the UI to the screen.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The height the UI is laid out for.</summary>
	public int activeHeight
	{
		get
		{
			int screen = Mathf.Max(2, Screen.height);
			if (scalingStyle == Scaling.FixedSize) return manualHeight;
			if (screen < minimumHeight) return minimumHeight;
			if (screen > maximumHeight) return maximumHeight;
			return screen;
		}
	}

	/// <summary>UI units per screen pixel.</summary>
	public float pixelSizeAdjustment
	{
		get { return activeHeight / (float)Mathf.Max(2, Screen.height); }
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
}

/// <summary>
/// Keeps an object at one side or corner of the screen.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;
	public bool runOnlyOnce = true;

	bool mDone;

	protected virtual void Start() { Place(); }

	protected virtual void Update()
	{
		if (!runOnlyOnce || !mDone) Place();
	}

	/// <summary>
	/// Puts the object at its side of the screen, the screen centre being the UI root's origin.
	/// </summary>
	public void Place()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		float adjust = root != null ? root.pixelSizeAdjustment : 1f;
		float w = Screen.width * adjust;
		float h = Screen.height * adjust;
		float x = 0f, y = 0f;
		switch (side)
		{
			case Side.BottomLeft: case Side.Left: case Side.TopLeft: x = -w * 0.5f; break;
			case Side.BottomRight: case Side.Right: case Side.TopRight: x = w * 0.5f; break;
		}
		switch (side)
		{
			case Side.BottomLeft: case Side.Bottom: case Side.BottomRight: y = -h * 0.5f; break;
			case Side.TopLeft: case Side.Top: case Side.TopRight: y = h * 0.5f; break;
		}
		x += relativeOffset.x * w + pixelOffset.x * adjust;
		y += relativeOffset.y * h + pixelOffset.y * adjust;
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(x, y, pos.z);
		mDone = true;
	}
}
