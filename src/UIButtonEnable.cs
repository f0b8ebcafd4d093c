/*
 * Shows a button as enabled or disabled. It toggles the collider so taps are ignored, tints the
 * label white or gray, and grays the background sprite. Any part left unassigned is skipped.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.UI;

public class UIButtonEnable : MonoBehaviour
{
	public BoxCollider ButtonCollider;
	public UILabel ButtonLabel;
	public UISprite BG;
	
	public void SetEnable(bool pState)
	{
		if(ButtonCollider != null)
		{
			ButtonCollider.enabled = pState;
		}
		
		if(ButtonLabel != null)
		{
			ButtonLabel.color = GetColor(pState);
		}
		
		if(BG != null)
		{
			BG.IsGrayscaled = !pState;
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
