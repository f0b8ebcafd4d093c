/*
 * Displays a login email and, on click, passes that label text to delegateGetClick, which is
 * dropped when the object is destroyed.
 */
using UnityEngine;
using System;

public class SettingLoginItem : MonoBehaviour
{
	public UILabel labelEmail;

	public Action<string> delegateGetClick;

	public void InitData(string pEmail)
	{
		labelEmail.text = pEmail;
	}

	private void OnDestroy()
	{
		delegateGetClick = null;
	}

	private void OnClick()
    {
        if (delegateGetClick != null)
            delegateGetClick(labelEmail.text);
    }
}
