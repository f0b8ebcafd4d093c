/*
 * Runs the editor dialog that assigns soldiers to a barrack building. OpenWindow puts the building
 * id and level into a parameter dictionary, and SetupDialog reads them back. SetupDialog then
 * builds twelve rows for soldier ids 1 to 12, fills them from the building's completed-soldier
 * data, and takes the capacity limit from the barrack level data. Each quantity edit calls back
 * into UpdateCapacityLabel, which adds up the space used and shows the label red when over the
 * limit. Confirm stops while over the limit; otherwise it broadcasts every row and closes all
 * dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using System;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor.UI
{
	public class SelectSoldiersForBaseSection : JALVEDOR.ZenriTia.UI.Subsection 
	{
		/// <summary>
		/// The key names are shared by OpenWindow, which writes the dictionary, and SetupDialog,
		/// which reads it.
		/// </summary>
		private const    string WINDOW_SCENE_NAME = "SelectSoldiersForBase";
		private const    string BUILDING_ID       = "BUILDING_ID";
		private const    string BUILDING_LEVEL    = "BUILDING_LEVEL";

        [SerializeField]
        private UIScrollView        ItemPanel;
		
		[SerializeField]
		private UITable             itemTable;
		[SerializeField]
		private GameObject          upgradePrefab;
        [SerializeField]
        private UILabel             capacityLabel;

        private SelectSoldiersForBaseItem[] unitItems;
        private int     buildingId;
        private int     buildingLevel;
        private int     maxCapacity;
        private int     currentCapacity;
        
        
        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            // A missing key throws, and so does a boxed value that is not exactly an int, because
            // unboxing does not convert types.
            buildingId = (int)parameters[BUILDING_ID];
            buildingLevel = (int)parameters[BUILDING_LEVEL];

            BuildingData<BarrackBuildingLevelData> buildingData = JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetBarrackData();
            // buildingLevel is used directly as the array index, so it must lie inside Levels.
            BarrackBuildingLevelData levelData = buildingData.Levels[buildingLevel];
            maxCapacity = levelData.SoldiersTotalNumber;
            
            JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.ArmyCampSharedData> dataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.ArmyCampSharedData>(JALVEDOR.ZenriTia.SharedData.ArmyCampSharedData.GetCompletedSoldierSharedDataId(buildingId));
            
            ICollection<ArmyCampSharedData.SoldierCompleted>  completedSoldiers = dataContainer.Data.GetCompletedSoldiers();

            
            // The row count and the soldier ids are fixed: row i shows soldier i + 1.
            unitItems = new SelectSoldiersForBaseItem[12];
            for (int i = 0; i < 12; ++i)
            {
                GameObject go = NGUITools.AddChild(itemTable.gameObject, upgradePrefab);
                // "D2" zero-pads the number, so i = 0 gives "upgradeItem_01" and i = 11 gives
                // "upgradeItem_12".
                go.name = "upgradeItem_" + (i + 1).ToString("D2");

                SelectSoldiersForBaseItem upgradeItem = go.GetComponent<SelectSoldiersForBaseItem>();
                int     soldierId         = i + 1;
                int     initialQuantity   = 0;
                int     initialLevel      = 1;
                // The first completed entry with a matching id is used; soldiers with no entry
                // start at quantity 0 and level 1.
                foreach (ArmyCampSharedData.SoldierCompleted soldierCompleted in completedSoldiers)
                {
                    if (soldierCompleted.SoldierId == soldierId)
                    {
                        initialQuantity = soldierCompleted.Quantity;
                        initialLevel    = soldierCompleted.OverrideLevel;
                        
                        break;
                    }
                }
                
                upgradeItem.SetData(soldierId, initialQuantity, initialLevel, OnSoldierQuantityChanged);

                unitItems[i] = upgradeItem;
            }
            currentCapacity = CalculateCurrentCapacity();
            
            // hide spaces arrows for the last row
            unitItems[0].SetArrow2Enabled(true);
            // Rows 0 to 2 turn their second arrow on and rows 8 to 11 turn their first arrow off;
            // the other rows keep the prefab's arrow state.
            unitItems[1].SetArrow2Enabled(true);
            unitItems[2].SetArrow2Enabled(true);
            unitItems[8].SetArrow1Enabled(false);
            unitItems[9].SetArrow1Enabled(false);
            unitItems[10].SetArrow1Enabled(false);
            unitItems[11].SetArrow1Enabled(false);
            

            UpdateCapacityLabel();
            
            // The item panel stays hidden until ShowAnimationFinished turns it on.
            NGUITools.SetActive(ItemPanel.gameObject, false);
            
            SetTitle();
            
            // The base setup runs last, after the rows, the label and the title are ready.
            base.SetupDialog(parameters, onSetupDone);
        }


        public static void OpenWindow(int pBuildingId, int pBuildingLevel)
        {
            Dictionary <string, object> parameters = new Dictionary<string, object>();
            parameters[BUILDING_ID] = pBuildingId;
            parameters[BUILDING_LEVEL] = pBuildingLevel;

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
        }
        

        protected override void ShowAnimationFinished()
        {
            NGUITools.SetActive(ItemPanel.gameObject, true);
        }
        

        protected override void HideAnimationFinished()
        {
            NGUITools.SetActive(ItemPanel.gameObject, false);
        }


        /// <summary>
        /// Adds up space times quantity over all rows, reading each quantity from its input; for
        /// example 5 soldiers of space 2 plus 1 of space 5 give 15. Empty inputs count as 0.
        /// </summary>
        private int CalculateCurrentCapacity()
        {
            int newCapacity = 0;

            for (int i = 0; i < unitItems.Length; ++i)
            {
                int soldierId   = unitItems[i].GetSoldierId();
                JALVEDOR.ZenriTia.Data.SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(soldierId);
                int quantity    = unitItems[i].GetQuantity();
                int deserveArea = soldierData.Space * quantity;
                newCapacity += deserveArea;
            }

            return newCapacity;
        }


        /// <summary>
        /// Runs as each row's quantity callback, so the label refreshes on every edit.
        /// </summary>
        private void OnSoldierQuantityChanged()
        {
            UpdateCapacityLabel();
        }


        private void UpdateCapacityLabel()
        {
            currentCapacity = CalculateCurrentCapacity();

            capacityLabel.color = GetCapacityLabelColor();
            capacityLabel.text = (currentCapacity + " / " + maxCapacity);
        }


        private Color GetCapacityLabelColor()
        {
            bool    isCapacityOver  = IsBuildingOverCapacity();
            Color   color           = (isCapacityOver) ? Color.red : Color.green;
            return color;
        }


        private bool IsBuildingOverCapacity()
        {
            // Using exactly the maximum capacity is allowed; only going above it counts as over.
            bool isCapacityOver = (currentCapacity > maxCapacity);
            return isCapacityOver;
        }

        
        public void OnConfirmAndExitClicked()
		{
            bool isOver = IsBuildingOverCapacity();
            if (isOver)
            {
                // Returning early keeps the dialog open so the counts can be lowered.
                OverScreenText.Push("Remove soldiers", OverScreenText.Intention.Error);
                return;
            }

            List<SoldierData> soldierList = new List<SoldierData>();
            // Every row is sent, including rows with quantity 0, each with the level parsed from
            // its popup.
            for (int i = 0, size = unitItems.Length; i < size; ++i)
            {
                SoldierData     soldierData = new SoldierData();
                soldierData.Id              = unitItems[i].GetSoldierId();
                soldierData.Amount          = unitItems[i].GetQuantity();
                soldierData.Level           = unitItems[i].GetLevel();

                soldierList.Add(soldierData);
            }

            NotificationCenter.Instance.Notify<int, List<SoldierData>>("ASSIGN_SOLDIERS_TO_BUILDING", buildingId, soldierList);

            WindowManager.Instance.PopAllDialogs();
		}
    }
}
