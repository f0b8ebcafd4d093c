/*
 * Shows confirm and cancel buttons that follow a ghost building while it is placed. The buttons
 * store the latest valid-position flag from the building manager and send the confirm or cancel
 * request. They remove themselves through Dispose, which also resets the shared useGems flag.
 */
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
public class TargetFollowingBuildButtons : TargetFollowingUI
{
	/// <summary>
	/// Static, so all instances share one value. It is sent with the confirm request and reset to
	/// false by Dispose.
	/// </summary>
	public static bool useGems;
    /// <summary>
    /// Stays false until the first position update, so OnConfirm does nothing before then.
    /// </summary>
    private bool isValidPosition;
	
	void Awake()
	{
		SpaceOffsetY = 1.0f;
		ScreenOffsetY = 150.0f;
        
        NotificationCenter.Instance.AddListener<bool>("JALVEDOR.NC.Manager.Building.GHOST_BUILDING_VALID_POSITION_UPDATE", PositionChangeHandler);
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.REMOVE_GHOST_BUTTONS", Dispose);
		NotificationCenter.Instance.AddListener<JALVEDOR.NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler);
	}
    
    protected override void OnDestroy()
    {
        NotificationCenter.Instance.RemoveListener<bool>("JALVEDOR.NC.Manager.Building.GHOST_BUILDING_VALID_POSITION_UPDATE", PositionChangeHandler);
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.REMOVE_GHOST_BUTTONS", Dispose);
        NotificationCenter.Instance.RemoveListener<JALVEDOR.NC.Manager.BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", BuildingSelectHandler);

        base.OnDestroy();
    }
    
    public void PositionChangeHandler(bool pIsValid)
    {
        isValidPosition = pIsValid;
    }
    
    public void OnConfirm()
    {
        // An invalid position ignores the tap and keeps the buttons shown.
        if(isValidPosition)
        {
            NotificationCenter.Instance.Notify<bool>("JALVEDOR.NC.Manager.Building.DO_CONFIRM_GHOST_BUILDING", useGems);
			Dispose();
        }
    }

	/// <summary>
	/// This does not remove the buttons itself. They go only through Dispose, which runs on
	/// REMOVE_GHOST_BUTTONS or after a valid confirm.
	/// </summary>
	public void OnCancel()
    { 
        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_CANCEL_GHOST_BUILDING");
	}

    /// <summary>
    /// Selecting any building while the ghost is being placed sends the cancel request for the
    /// ghost.
    /// </summary>
    private void BuildingSelectHandler(JALVEDOR.NC.Manager.BuildingManagerNotification.BuildingInfo pInfo)
    {
        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_CANCEL_GHOST_BUILDING");
    }
	
	private void Dispose()
	{
		useGems = false;
		Destroy(gameObject);
	}
}
}
