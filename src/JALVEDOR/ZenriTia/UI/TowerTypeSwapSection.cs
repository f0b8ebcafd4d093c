/*
 * Dialog that lists the tower types a building can be swapped to. OpenWindow packs the building
 * id, type id and level into a parameter dictionary and pushes the "TowerSwap" scene. SetupDialog
 * reads them back, fills every item card, sets the title and then lets the base class finish
 * setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
	public class TowerTypeSwapSection : Subsection
	{
		#region data
		private int towerLevel;
		private TowerType towerType;
		private int towerID;
	
		public enum TowerType
		{
			WaterTower = 8,
			GuardTower = 9,
			BunkerTower = 10,
			TankTower = 18,
		}

        private const string WINDOW_SCENE_NAME = "TowerSwap";
        private const string PARAM_BUILDING_LEVEL = "__building_level__";
        private const string PARAM_BUILDING_ID = "__building_id__";
        private const string PARAM_BUILDING_TYPE_ID = "__building_type_id__";
		#endregion
	
		[SerializeField]
		private TowerTypeSwapItem[] Towers;

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            // Each key must be present and hold a boxed int, or the lookup or the cast throws.
            towerLevel = (int)parameters[PARAM_BUILDING_LEVEL];
            towerType = (TowerType)((int)parameters[PARAM_BUILDING_TYPE_ID]);
            towerID = (int)parameters[PARAM_BUILDING_ID];
            
            UpdateUI();
            SetTitle();

            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindow(int pID, int pTypeID, int pLevel)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param[PARAM_BUILDING_ID] = pID;
            param[PARAM_BUILDING_TYPE_ID] = pTypeID;
            param[PARAM_BUILDING_LEVEL] = pLevel;

            WindowManager.Instance.PushDialog(
                WindowSceneLoader.Loader(WINDOW_SCENE_NAME), param);
        }
		private void UpdateUI()
		{	
			// A WaterTower swaps to level index 0, while any other type keeps its level. A
			// WaterTower at level 4 shows every card at level 0; a GuardTower at 4 shows them at
			// 4.
			int swapToLevel = 0;
			if(towerType != TowerType.WaterTower)
			{
				swapToLevel = towerLevel;
			}
			for(int i=0;i < Towers.Length;++i)
			{
				Towers[i].SetData(towerID,swapToLevel,towerType);
			}
		}
    }
}
