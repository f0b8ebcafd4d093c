// Replacement for the NGUI widget library: the interactive controls (buttons, progress bars, sliders, inputs, popup lists, toggles).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the controls that hold widgets rather than draw.
/// </summary>
public abstract class UIWidgetContainer : MonoBehaviour
{
}

/// <summary>
/// Tints a target widget by the control's state (normal, hover, pressed, disabled).
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	protected State mState = State.Normal;
	protected Color mDefaultColor = Color.white;
	bool mInitDone;

	public State state
	{
		get { return mState; }
		set { SetState(value); }
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected UIWidget TargetWidget()
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		return go.GetComponent<UIWidget>();
	}

	protected void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget w = TargetWidget();
		if (w != null) mDefaultColor = w.color;
	}

	/// <summary>Sets the state and the target widget's colour for it.</summary>
	public virtual void SetState(State state)
	{
		Init();
		mState = state;
		UIWidget w = TargetWidget();
		if (w == null) return;
		switch (state)
		{
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = mDefaultColor; break;
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled) SetState(isOver ? State.Hover : State.Normal);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal);
	}
}

/// <summary>
/// A clickable button: a click runs its onClick list with <see cref="current"/> set to it. It is
/// enabled while the behaviour is enabled and its collider (if any) is on.
/// </summary>
public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick list is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	protected virtual void OnClick()
	{
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = previous; }
	}
}

/// <summary>
/// Scales the target while hovered or pressed.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	Vector3 mScale;
	bool mStarted;

	Transform Target { get { return tweenTarget != null ? tweenTarget : transform; } }

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mScale = Target.localScale;
	}

	void OnPress(bool isPressed)
	{
		Start();
		if (enabled) Target.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
	}

	void OnHover(bool isOver)
	{
		Start();
		if (enabled) Target.localScale = isOver ? Vector3.Scale(mScale, hover) : mScale;
	}
}

/// <summary>
/// A bar showing a value from 0 to 1 by the size (or fill) of its foreground widget.
/// </summary>
public class UIProgressBar : UIWidgetContainer
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	/// <summary>The bar whose onChange list is running.</summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public FillDirection fillDirection = FillDirection.LeftToRight;
	/// <summary>0 for a continuous value; otherwise the number of positions the value snaps to.</summary>
	public int numberOfSteps = 0;

	protected float mValue = 1f;

	int mFullSize = -1;

	/// <summary>The value, snapped to the steps when there are any; a change runs onChange.</summary>
	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			float before = this.value;
			mValue = v;
			if (before == this.value) return;
			ForceUpdate();
			if (current == null && EventDelegate.IsValid(onChange))
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}

	/// <summary>Sizes the foreground widget (or sets its fill) to the value.</summary>
	public virtual void ForceUpdate()
	{
		if (foregroundWidget == null) return;
		float v = value;
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			sprite.fillAmount = v;
			return;
		}
		bool horizontal = fillDirection == FillDirection.LeftToRight || fillDirection == FillDirection.RightToLeft;
		if (mFullSize < 0)
		{
			if (backgroundWidget != null) mFullSize = horizontal ? backgroundWidget.width : backgroundWidget.height;
			else mFullSize = horizontal ? foregroundWidget.width : foregroundWidget.height;
		}
		int size = Mathf.RoundToInt(mFullSize * v);
		if (horizontal) foregroundWidget.width = size;
		else foregroundWidget.height = size;
		foregroundWidget.enabled = v > 0.001f;
	}

	protected virtual void Start()
	{
		ForceUpdate();
	}
}

/// <summary>
/// A progress bar the player can drag.
/// </summary>
public class UISlider : UIProgressBar
{
}

/// <summary>
/// A text entry field. Setting the value runs onChange; submitting runs onSubmit.
/// </summary>
public class UIInput : UIWidgetContainer
{
	public enum InputType
	{
		Standard,
		AutoCorrect,
		Password,
	}

	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
		Username,
		Name,
	}

	/// <summary>The input whose onChange or onSubmit list is running.</summary>
	public static UIInput current;
	/// <summary>The input that has the keyboard focus.</summary>
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public Validation validation = Validation.None;
	public int characterLimit = 0;
	public string defaultText = "";

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (mValue == v) return;
			mValue = v;
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) selection = this;
			else if (selection == this) selection = null;
		}
	}

	/// <summary>Types text at the end of the value, checked by the validation.</summary>
	public void Append(string text)
	{
		string v = mValue;
		foreach (char c in text)
			if (Accepts(v, c)) v += c;
		value = v;
	}

	bool Accepts(string current, char c)
	{
		switch (validation)
		{
			case Validation.Integer: return char.IsDigit(c) || (c == '-' && current.Length == 0);
			case Validation.Float: return char.IsDigit(c) || (c == '-' && current.Length == 0) || (c == '.' && current.IndexOf('.') < 0);
			case Validation.Alphanumeric: return char.IsLetterOrDigit(c);
			case Validation.Username: return char.IsLetterOrDigit(c) || c == '_';
			case Validation.Name: return char.IsLetter(c) || c == ' ' || c == '\'';
			default: return true;
		}
	}

	/// <summary>Runs the onSubmit list (the player pressed return).</summary>
	public void Submit()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = null; }
	}

	protected void ExecuteOnChange()
	{
		if (current != null || !EventDelegate.IsValid(onChange)) return;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = null; }
	}

	protected void UpdateLabel()
	{
		if (label == null) return;
		string shown = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
		if (inputType == InputType.Password && !string.IsNullOrEmpty(mValue)) shown = new string('*', mValue.Length);
		label.text = shown;
	}

	protected virtual void Start()
	{
		if (string.IsNullOrEmpty(defaultText) && label != null) defaultText = label.text;
		UpdateLabel();
	}

	protected virtual void OnSelect(bool isSelected)
	{
		this.isSelected = isSelected;
	}

	protected virtual void OnDisable()
	{
		if (selection == this) selection = null;
	}
}

/// <summary>
/// A list of text options, one of them chosen. Choosing another runs onChange.
/// </summary>
public class UIPopupList : UIWidgetContainer
{
	/// <summary>The list whose onChange list is running.</summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UILabel textLabel;

	string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
			if (current != null) return;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = null; }
		}
	}

	public bool isOpen { get; private set; }

	public void AddItem(string text) { items.Add(text); }

	public void Clear() { items.Clear(); }

	protected virtual void OnClick() { isOpen = !isOpen; }
}

/// <summary>
/// A check box. Toggles with the same non-zero group behave as radio buttons: checking one
/// unchecks the others. Each change of value runs onChange with <see cref="current"/> set.
/// </summary>
public class UIToggle : UIWidgetContainer
{
	/// <summary>Every enabled toggle.</summary>
	public static BetterList<UIToggle> list = new BetterList<UIToggle>();

	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	/// <summary>In a group, whether clicking the checked toggle may uncheck it.</summary>
	public bool optionCanBeNone = false;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = false;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
		}
	}

	/// <summary>The checked toggle of a group, or null.</summary>
	public static UIToggle GetActiveToggle(int group)
	{
		for (int i = 0; i < list.size; ++i)
		{
			UIToggle t = list[i];
			if (t != null && t.group == group && t.mIsActive) return t;
		}
		return null;
	}

	protected virtual void OnEnable() { list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = false;
		if (activeSprite != null) activeSprite.alpha = 0f;
		if (startsActive) Set(true);
	}

	protected virtual void OnClick()
	{
		if (!enabled) return;
		Start();
		value = !value;
	}

	void Set(bool state)
	{
		if (mIsActive == state) return;
		if (state && group != 0)
		{
			for (int i = 0; i < list.size; )
			{
				UIToggle other = list[i];
				if (other != this && other != null && other.group == group && other.mIsActive)
				{
					other.Set(false);
					continue;
				}
				++i;
			}
		}
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;

		UIToggle previous = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = previous; }
	}
}
