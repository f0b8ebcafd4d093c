/*
 * Shows one magic entry in a deploy table and reports clicks on it. SetData fills the icon from
 * the magic data table, grays the slot when the magic is used and hides the whole row when the ID
 * is negative. Clicked then sends the stored ID through the notification center, but only for an
 * unused entry.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	///	Magic Item Table Rows
	/// </summary>
	public class DeployMagicItem : MonoBehaviour
	{
		public UISprite MagicIcon;
		public UISprite BackSlot;
		public UISprite SelectedSprite;
		
		//
		//----------------------------------------------------------------------
		// Interface
		//----------------------------------------------------------------------
		//
		public void SetData(int pMagicID, bool pSelected = false, bool pIsUsed = false)
		{
			magicID = pMagicID;
			// The highlight shows only when the entry is selected and not used, so a used entry is
			// never drawn as selected.
			SetState( pSelected && !pIsUsed );
			MagicIcon.IsGrayscaled = pIsUsed;
			BackSlot.IsGrayscaled = pIsUsed;
			
			// A negative ID marks an empty row: the row is hidden and the magic table is not
			// queried.
			if(pMagicID >= 0)
			{
				NGUITools.SetActive(gameObject, true);
				BackSlot.color = Color.white;
				MagicData magicData = GameData.Instance.MagicData.GetMagicData( magicID );
				MagicIcon.spriteName = magicData.ImageIcon;
				// isUsed is set only in this branch, so a hidden row keeps the value from its
				// previous SetData call.
				isUsed = pIsUsed;
			}
			else
			{
				NGUITools.SetActive(gameObject, false);
			}
			
		}
		
		public void Clicked()
		{
			if(!isUsed)
			{
				NotificationCenter.Instance.Notify<int>(
					"JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_MAGIC",magicID);
			}
		}
		
		//
		//----------------------------------------------------------------------
		// Helpers
		//----------------------------------------------------------------------
		//
		private void SetState(bool pIsSelected)
		{
			UIUtil.SetActive(SelectedSprite.gameObject,  pIsSelected);
		}
		
		//
		//----------------------------------------------------------------------
		// Attributes
		//----------------------------------------------------------------------
		//
		private int magicID;
		private bool isUsed;
	}
}
