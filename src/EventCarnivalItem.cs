/*
 * Shows one event entry. InitData stores the entry and fills the icon, texts and time.
 * ButtonGetClick sends the player to the shop's stash category or opens the entry's web page,
 * depending on the entry's type. It then reports the click through the notification center.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.SOP;

public class EventCarnivalItem : MonoBehaviour 
{
	public UISprite spriteIcon;

    public UILabel labelTitle;
	public UILabel labelEventType;
	public UILabel labelComment;
	public UILabel labelRewardComment;
	public UILabel labelTime;

	public GameObject ObjectButtonGoToPage;
	public UILabel labelButton;
	public GameObject ObjectEventType;
	
	public UILabel labelButtonComment;

    /// <summary>
    /// Entry currently shown. Both UpdateUI and ButtonGetClick read its Type to decide what to show
    /// and what the button does.
    /// </summary>
    EventCarnivalItemData Data;
	// Use this for initialization
	void Awake () 
    {
        // Gives Data a default object, so a button click before InitData reads a real instance
        // instead of a null field.
        Data = new EventCarnivalItemData();
	}
	
	public void InitData(EventCarnivalItemData pData)
    {
        Data = pData;
        UpdateUI();
    }

    public void ButtonGetClick()
    {
        if (Data.Type == EventTaskType.Shop)
        {
            ShopSection.OpenWindowToCatagory(ShopSection.ShopCatagoryType.Stash);
        }
        else if (Data.Type == EventTaskType.Web)
        {
            string title = TextHelper.GetText(1880);
            string url = Data.Url;
            SopManager.Instance.OpenUrl(title, url);
        }

        // Sent for every type, including types that open nothing. The payload is the button's
        // current label text and a fixed source tag.
        NotificationCenter.Instance.Notify<string, string>( "JALVEDOR.NC.Context.GameScene.BUTTON_CLICKED",  labelButton.text, "GiftBox - Events Tab");
    }

	
	void UpdateUI()
    {
        spriteIcon.spriteName = Data.ImageIcon;
        labelComment.text = Data.Comment;

        labelTime.text = Data.EventTime;
        labelTitle.text = Data.Name;

        labelRewardComment.text = Data.RewardComment;
		labelEventType.text = Data.EventTypeComment;
		// Hides the event-type badge only when the text is exactly empty. Nothing in this class
		// turns it back on.
		if (Data.EventTypeComment == string.Empty)
		{
			ObjectEventType.SetActive(false);
		}

        // Null-type entries have no destination, so the go-to-page button is hidden.
        if (Data.Type == EventTaskType.Null)
        {
            ObjectButtonGoToPage.SetActive(false);
        }
			
		labelButtonComment.text = Data.ButtonComment;
    }
}
