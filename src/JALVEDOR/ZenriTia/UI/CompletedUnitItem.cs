/*
 * A row for one soldier type trained in an army camp. Holding a press sends a delete-soldier
 * notification 0.5 seconds after the press, then every further 0.5 seconds until release. Dragging
 * cancels the hold, so scrolling the list does not delete units. Timing uses realtimeSinceStartup,
 * so it is unaffected by Time.timeScale.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class CompletedUnitItem : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel StarLabel;
        public UILabel CountLabel;
        public UILabel TempInfoLabel;

        private int soldierID = 0;
        private int armyCampID = 0;

        private bool isPressed = false;
        private float lastSpawnTime = 0.0f;
        private float spawnTickTime = 0.5f;

        private void Update()
        {
            if(isPressed)
            {
                if(Time.realtimeSinceStartup >= lastSpawnTime + spawnTickTime)
                {
                    OnDeleteUnitButtonPress();
                    lastSpawnTime = Time.realtimeSinceStartup;
                }
            }
        }

        private void OnDrag(Vector2 pDelta)
        {
            isPressed = false;
        }

        public void OnPress(bool pIsPressed)
        {
            isPressed = pIsPressed;
            // Resetting the timestamp on press and on release makes the first deletion wait a full
            // tick.
            lastSpawnTime = Time.realtimeSinceStartup;
        }

        public void SetData(SoldierData pSoldierData, int pLevel, int pCount, int pArmyCampID)
        {
            soldierID = pSoldierData.Id;
            armyCampID = pArmyCampID;

            SoldierLevelData levelData = GameData.Instance.SoldierData.GetSoldierLevelData(pSoldierData.Id, pLevel);
            Icon.spriteName = levelData.Icon_s;
            Icon.MakePixelPerfect();
            TempInfoLabel.text = string.Empty;

            CountLabel.text = TextHelper.GetFormattedText(1849, pCount);
            // The level is shown plus one, so level 0 displays as "1".
            StarLabel.text = (pLevel + 1).ToString();

            // Names the object with a two-digit id; for example, 7 becomes "07".
            this.name = soldierID.ToString("D2");
        }

        public void OnDeleteUnitButtonPress()
        {
            NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_DELETE_SOLDIER", armyCampID, soldierID);
        }
    }

}
