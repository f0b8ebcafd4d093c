/*
 * Represents one selectable tier entry: clicks on its own GameObject go to the OnClick delegate
 * with the item itself as argument. It also shows a name and optional images, and switches between
 * enabled, disabled, selected and unselected looks. Enable and Disable switch the collider and
 * tint whichever image is showing, while Select and Deselect swap the Selected and Unselected
 * objects.
 */
using UnityEngine;

public class HBGTierItem : MonoBehaviour
{
    /**
     * Event
     * */
    public delegate void VoidDelegate(HBGTierItem tabItem); 
	
	public VoidDelegate OnClick = null;
	
	/**
     * UI References
     * */
	public UILabel Tier;
	public MultiAtlasSprite TierImage;
    public UISprite TierStatusImage;
	public TrophyItem Trophy;
	public GameObject Selected;
	public GameObject Unselected;
	
	/**
	 * UI Component reference
	 * */
	public BoxCollider boxCollider;
	
	/**
	 * Data attributes
	 * */
	public int ID;
    
	/**
	 * Control attributes
	 * */
	public int ItemIndex;
	
	private UIEventListener eventListener = null;
	
	/**
	 * Mono Behaviour Class
	 * */
	void Start()
	{
		// UIEventListener.Get is called on this GameObject, so clicks on the item itself arrive in
		// OnItemClick; OnDestroy removes the subscription again and clears OnClick.
		eventListener = UIEventListener.Get(gameObject);
		eventListener.onClick += OnItemClick;
	}
	
	void OnDestroy()
	{
		eventListener.onClick -= OnItemClick;
		OnClick = null; 
	}
	
	void OnItemClick(GameObject pGo)
	{
		if( OnClick != null )
		{
			OnClick( this );	
		}
	}
	
	public void SetTierName( string pTierName )
	{
		Tier.text = pTierName;
	}
	
	public void SetTierImage( string pImageName )
	{
        if (TierImage == null) return;
		// A null name hides the sprite; any other name shows it.
		TierImage.gameObject.SetActive( (pImageName == null) ? false : true );
		TierImage.spriteName = pImageName;
        TierImage.MakePixelPerfect();
	}
    
    public void SetTierStatusImage(string pImageName)
    {
        if (TierStatusImage == null) return;
        TierStatusImage.gameObject.SetActive((pImageName == null) ? false : true);
        TierStatusImage.spriteName = pImageName;
        TierStatusImage.MakePixelPerfect();
    }
	
	public void Enable()
	{
		boxCollider.enabled = true;
		
		ProcessEnableDisplay(true);
	}
	
	public void Disable()
	{
		boxCollider.enabled = false;
		
		ProcessEnableDisplay(false);
	}
	
	private void ProcessEnableDisplay( bool isEnabled )
	{
		// Only one image is tinted per call: TierImage while its GameObject is active, otherwise
		// TierStatusImage. Enabled gives white and disabled gives grey.
		if( TierImage != null &&  TierImage.gameObject.activeSelf == true )
		{
			TierImage.color = GetColor( isEnabled );
		}
		else if( TierStatusImage != null)
		{
			TierStatusImage.color = GetColor( isEnabled );
		}
	}
	
	private Color GetColor( bool isEnabled )
	{
		if( isEnabled )
		{
			return Color.white;	
		}
		else
		{
			return Color.grey;	
		}
	}
	
	public void Deselect()
	{
		NGUITools.SetActive(Selected, false);
		NGUITools.SetActive(Unselected, true);
	}
	
	public void Select()
	{
		NGUITools.SetActive(Selected, true);
		NGUITools.SetActive(Unselected, false);
	}
}
