/*
 * Builds a row of action buttons for a selected wall row, driven by notification-center events.
 * Selecting or upgrading a row rebuilds the buttons, while deselecting the row or reloading the
 * game removes them. Each rebuild clears the old buttons and spawns a rotate button. If any wall
 * can still be upgraded, it also adds a level-up button carrying the summed cost, then centres the
 * row. mActiveButtonList holds the buttons currently shown, and listeners added in Awake are
 * removed in OnDestroy with the same names and handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using static JALVEDOR.NC.Manager.WallRowManagerNotification;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
	public class BuildingMenu : MonoBehaviour
	{
		private const int BUTTON_WIDTH = 154;
		private const int BUTTON_SPACE = 20;

		public GameObject MenuButtonPrefab;

		List<BuildingMenuButton> mActiveButtonList = new List<BuildingMenuButton>();

		void Awake()
		{
			NotificationCenter.Instance.AddListener ("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", this.GameReloadHandler);
			NotificationCenter.Instance.AddListener<WallRowInfo> ("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", this.WallRowSelectHandler);
			// The upgrade event reuses the select handler, so the buttons are rebuilt with costs
			// for the new levels.
			NotificationCenter.Instance.AddListener<WallRowInfo> ("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_UPGRADED", this.WallRowSelectHandler);
			NotificationCenter.Instance.AddListener<WallRowInfo> ("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", this.WallRowDeselectHandler);
		}

		void GameReloadHandler()
		{
			this.Clear ();
		}

		void WallRowSelectHandler(WallRowInfo pInfo)
		{
			Clear ();

			//Get the cash available
			int cash = 0;
			BuildingData<DefendableBuildingLevelData> wallData = GameData.Instance.BuildingData.GetWallData ();
			// Sums the next-level upgrade cost of each wall in the row and skips walls already at
			// the last level. For levels {0, 2} with three level entries, only Levels[1] is added,
			// since index 3 is out of range.
			foreach (int level in pInfo.wallRowLevels)
			{
				if (level + 1 < wallData.Levels.Length)
				{
					cash += (int)wallData.Levels [level + 1].UpgradeCost.Amount;
				}
			}

			this.AddButton (this.mActiveButtonList).SetToRotate ();

			// With every wall at its last level the sum stays 0, and only the rotate button
			// appears.
			if (cash > 0)
			{
				this.AddButton (this.mActiveButtonList).SetToRowLevelUp (cash);
			}

			this.SetPositions (this.mActiveButtonList);
		}

		void WallRowDeselectHandler(WallRowInfo pInfo)
		{
			Clear ();
		}

		void SetPositions(List<BuildingMenuButton> pActiveButtonList)
		{
			// Buttons sit 174 apart, which is BUTTON_WIDTH plus BUTTON_SPACE, and the row starts
			// 87 further left per extra button so it is centred on zero. With three buttons xStart
			// is -174, giving positions -174, 0 and 174.
			int xStart = (pActiveButtonList.Count - 1)*(87) * -1;
			for (int i = 0; i < pActiveButtonList.Count; i++)
			{
				NGUITools.SetActive (pActiveButtonList [i].gameObject, true);
				pActiveButtonList [i].gameObject.transform.localPosition = new Vector3 (xStart + (i * 174), 0, 0);
			}
		}

		BuildingMenuButton AddButton(List<BuildingMenuButton> pActiveButtonList)
		{
			BuildingMenuButton button = 
				NGUITools.AddChild ( base.gameObject, MenuButtonPrefab ).GetComponent<BuildingMenuButton> ();

			pActiveButtonList.Add( button );

			return button;
		}

		void Clear()
		{
			for (int i = 0; i < mActiveButtonList.Count; i++)
			{
				Object.Destroy (mActiveButtonList [i].gameObject);
			}

			// The references are dropped here; Unity removes the destroyed objects themselves at
			// the end of the frame.
			mActiveButtonList = new List<BuildingMenuButton> ();
		}

		void OnDestroy()
		{
			NotificationCenter.Instance.RemoveListener ("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", this.GameReloadHandler);
			NotificationCenter.Instance.RemoveListener<WallRowInfo> ("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", this.WallRowSelectHandler);
			NotificationCenter.Instance.RemoveListener<WallRowInfo> ("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_UPGRADED", this.WallRowSelectHandler);
			NotificationCenter.Instance.RemoveListener<WallRowInfo> ("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", this.WallRowDeselectHandler);
		}
	}
}
