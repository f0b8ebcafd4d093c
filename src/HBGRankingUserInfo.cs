/*
 * A user popup placed beside a given world point that shows the name and a view button, which is
 * either active or greyed out. Clicking the button passes this object to OnViewPlayerBase, and the
 * stored id and name let the handler know which player was picked.
 */
using UnityEngine;

public class HBGRankingUserInfo : MonoBehaviour
{
    public delegate void UserInfoDelegate(HBGRankingUserInfo userInfo);

    // Component.
    public UILabel NameLabel;
    public BoxCollider ViewButtonBoxCollider;
    public UISprite ViewButtonBackground;
    public UILabel ViewButtonLabel;

    // Variable.
	public UserInfoDelegate OnViewPlayerBase = null;

	// Property.
    public long UserID { get; private set; }
    public string UserName { get; private set; }

    public void SetUserInfo(Vector3 pPosition, long pUserID, string pUserName, bool pViewEnabled)
	{
        this.UserID = pUserID;
        this.UserName = pUserName;

        this.transform.position = pPosition;
        // The offset is added in local space after the world position is set, so it shifts 150
        // right and 90 up along the parent's axes.
        this.transform.localPosition += new Vector3(150, 90, 0);

        this.NameLabel.text = pUserName;

        if(pViewEnabled)
        {
            this.EnableViewButton();
        }
        else
        {
            this.DisableViewButton();
        }
	}
	
	// Function.
	private void EnableViewButton()
	{
        this.ViewButtonBoxCollider.enabled = true;
        this.ViewButtonBackground.color = Color.white;
        this.ViewButtonLabel.color = Color.white;
    }

    private void DisableViewButton()
    {
        // Turning off the collider is what keeps the button from taking input; the grey tint only
        // shows that state.
        this.ViewButtonBoxCollider.enabled = false;
        this.ViewButtonBackground.color = Color.grey;
        this.ViewButtonLabel.color = Color.grey;
	}

    public void OnViewClick()
	{
		if(OnViewPlayerBase != null)
		{
			OnViewPlayerBase(this);
		}
	}

    private void OnDestroy()
    {
        // Clearing the delegate on destroy releases the handler's owner.
        OnViewPlayerBase = null;
    }
}
