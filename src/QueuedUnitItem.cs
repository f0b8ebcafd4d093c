/*
 * Displays one entry of an army camp's creation queue with icon, level, quantity and a countdown,
 * and lets the player cancel it. SetData fills it from a creating-soldier record. Only an item
 * marked as first counts down in Update, and cancelling sends a notification with the camp and
 * soldier ids.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.UI;

public class QueuedUnitItem : MonoBehaviour
{
    public UISprite UnitIcon;
    public UILabel TempInfoLabel;
    public UILabel StarLabel;
    public UILabel CountLabel;
    public UILabel TimeLabel;
    public UIProgressBar TimeBar;

    private int armyCampID;
    private int soldierID;
    private int completedTimeStamp;
    private int unitBuildTime;
    private bool isInProgress;

    private void Update()
    {
        if (this.unitBuildTime > 0 && this.isInProgress)
        {
            int currentTimeStamp = JALVEDOR.Time.GetCurrentTimeStampSec();
            int timeRemaining = this.completedTimeStamp - currentTimeStamp;
            // The bar runs from 1 down to 0 as the remaining time shrinks: 30 of 60 seconds left
            // gives 0.5.
            float progress = (float)timeRemaining / this.unitBuildTime;

            if (progress > 0)
            {
                this.TimeBar.value = progress;
                this.TimeLabel.text = JALVEDOR.UI.UIUtil.GetTimeString(timeRemaining);
            }
            else
            {
                // Once time is up, the label shows the full build time again and updates stop.
                this.TimeBar.value = 0;
                this.TimeLabel.text = JALVEDOR.UI.UIUtil.GetTimeString(this.unitBuildTime);
                this.isInProgress = false;
            }
        }
    }

    public void SetData(ArmyCampSharedData.SoldierCreating pData, int pArmyCampID, bool isFirst)
    {
        this.armyCampID = pArmyCampID;
        this.soldierID = pData.SoldierId;
        this.completedTimeStamp = pData.NextCreationTime;
        this.unitBuildTime = pData.SoldierBuildTime;
        this.isInProgress = isFirst;

        this.TempInfoLabel.text = string.Empty;

        JALVEDOR.ZenriTia.SharedData.TrainingCenterSharedData trainingCenter = JALVEDOR.DC.DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data").Data;
        int level = trainingCenter.GetLevelForSoldier(pData.SoldierId);

        // The raw training level indexes the level data, while the star label shows that level
        // plus one.
        SoldierLevelData data = JALVEDOR.ZenriTia.Data.GameData.Instance.SoldierData.GetSoldierLevelData(pData.SoldierId, level);
        this.UnitIcon.spriteName = data.Icon_s;
        this.UnitIcon.MakePixelPerfect();

        this.StarLabel.text = (trainingCenter.GetLevelForSoldier(this.soldierID) + 1).ToString();
        this.CountLabel.text = pData.Quantity.ToString();
        this.TimeLabel.text = JALVEDOR.UI.UIUtil.GetTimeString(this.unitBuildTime);
        // A newly set item starts with a full bar; Update lowers it only if this entry is in
        // progress.
        this.TimeBar.value = 1;
    }

    public void OnCancelButtonPress()
    {
        JALVEDOR.NC.NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CANCEL_SOLDIER", this.armyCampID, this.soldierID);
    }
}
