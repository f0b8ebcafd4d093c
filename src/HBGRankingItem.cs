/*
 * A ranking list entry that shows a rank and a coloured name above a time string, keeps the user's
 * id and name, and on click passes itself to ItemClickDelegate.
 */
using UnityEngine;

public class HBGRankingItem : MonoBehaviour
{
	private const string USER_COLOR = "[FC9D02]";
	
	public delegate void ItemDelegate(HBGRankingItem pRankingItem);
	
    // Variable.
    public UILabel Rank;
    public UILabel Info;

    // Property.
    public long UserID { get; private set; }
    public string UserName { get; private set; }

	public ItemDelegate ItemClickDelegate = null;
	
	public void SetRankingInfo(int rank, long pUserID, string pUserName, string pTime)
	{
        this.UserID = pUserID;
        this.UserName = pUserName;
		
        Rank.text = rank.ToString();
        // The name is tinted and the colour is closed before the line break, so the time keeps the
        // default colour.
        Info.text = USER_COLOR + pUserName + "[-]\n" + pTime;
	}
	
	public void OnRankingItemClick()
	{
		if(ItemClickDelegate != null)
		{
			ItemClickDelegate(this);
		}
	}
	
	private void OnDestroy()
	{
		// Dropping the delegate stops the destroyed item from keeping its handler's owner
		// reachable.
		ItemClickDelegate = null;
	}
}
