/*
 * Tints every listed widget white when enabled or gray when disabled. It changes colour only, not
 * input.
 */
using UnityEngine;

public class UIWidgetsEnable : MonoBehaviour
{
	public UIWidget[] Widgets;
	
	public void SetEnable(bool pState)
	{
		if(Widgets != null)
		{
			foreach(UIWidget w in Widgets)
			{
				w.color = GetColor(pState);
			}
		}
    }
	
	private Color GetColor(bool pState)
	{
		if(pState)
		{
			return Color.white;
		}
		else
		{
			return Color.gray;
		}
    }
}
