/*
 * Frame around subsections that holds the title label. Its close click runs an optional callback
 * and then pops every dialog.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;

public class SubsectionWindow : MonoBehaviour
{
	public UILabel TitleLabel;
	
	#region events
	public delegate void CloseWindowCallback();
    CloseWindowCallback closeCallback;
	
	public void SetTitle(string pTitle)
	{
        TitleLabel.text = pTitle;
	}

    public void SetTitleToTextEntry(int pTextID)
    {
        // The title is looked up in game text data by entry id.
        TitleLabel.text = GameData.Instance.Textdata.GetTextEntry(pTextID).Text;
    }

    public void SetCloseCallback(CloseWindowCallback pCallback)
	{
		closeCallback = pCallback;
	}
	
	void OnClick()
	{	
		if(closeCallback != null)
		{
			closeCallback();
		}

		WindowManager.Instance.PopAllDialogs();
	}
	
	#endregion
}
