/*
 * Shows a building's bubble only while it is wanted, unselected and allowed in the current stage;
 * each setter stores its flag and re-applies that rule.
 */
using UnityEngine;
public class BuildingBubbleController : MonoBehaviour 
{
	private bool buildingShouldShowBubble;
	private bool buildingIsSelected;
	[SerializeField]
	private GameObject bubble;
	public bool canShowBubblesInCurrentStage;
	

	void Awake()
	{
		canShowBubblesInCurrentStage = false;
	}

	void Start()
	{
		// The bubble's active state in the scene at start becomes the wanted state.
		buildingShouldShowBubble = bubble.activeInHierarchy;
		UpdateVisibility();
	}
	
	void UpdateVisibility()
	{
		bubble.SetActive(buildingShouldShowBubble && !buildingIsSelected && canShowBubblesInCurrentStage);
	}
	
	public void NotifySelected(bool pIsSelected)
	{
		buildingIsSelected = pIsSelected;
		UpdateVisibility();
	}
	
	public void ShowBubble(bool pVisible)
	{
		buildingShouldShowBubble = pVisible;
		UpdateVisibility();
	}
}
