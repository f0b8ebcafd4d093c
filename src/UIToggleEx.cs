/*
 * Provides a checkbox-style toggle that shows its state through checkSprite's alpha. A click
 * checks this toggle and unchecks every other enabled toggle in the same group, found through the
 * static list of enabled instances. Awake records the starting local position so ResetPosition can
 * restore it.
 */
using System.Collections.Generic;
using SharedData;
using UnityEngine;

public class UIToggleEx : UIWidgetContainer
{


	public static UIToggleEx current;

	public int group = 0;

	Vector3 position;

	public UISprite checkSprite;

	public bool isChecked = false;

	/// <summary>
	/// List of all active UIToggleEx instances.
	/// </summary>

	public static BetterList<UIToggleEx> list = new BetterList<UIToggleEx>();

	public void ResetPosition()
    {
		transform.localPosition = position;
    }

	public void SetChecked(bool bValue)
    {
        isChecked = bValue;
		// Without a sprite only the flag changes.
		if (checkSprite == null)
        {
			return;
        }
        checkSprite.alpha = bValue ?  1.0f : 0.0f;

	}

	void Awake()
    {
		position = transform.localPosition;

	}

	void Start()
	{
		SetChecked(isChecked);
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void ButtonGetChecked()
    {
		for (int i = 0; i < list.size; i++)
		{
			UIToggleEx t = list[i];

			if (t == null) continue;
			if (t.group != group) continue;

			bool checkedValue = (t == this) ? true : false;
			t.SetChecked(checkedValue);
		}
	}

	void OnClick()
	{
        ButtonGetChecked();
	}
}
