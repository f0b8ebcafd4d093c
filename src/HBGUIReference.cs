/*
 * Holds scene references for the tier panel and records the panel root's starting local position
 * in Start.
 */
using UnityEngine;

public class HBGUIReference : MonoBehaviour 
{
	public UILabel Story;
	public GameObject TierPanelRoot;
	public UIGrid TierGridPanel;
	public HBGTierItem TierItemPrefab;
	
    public Vector3 TierPanelOriginalPosition{get; private set;}
    
	void Start () 
    {
        TierPanelOriginalPosition = TierPanelRoot.transform.localPosition;
	}
}
