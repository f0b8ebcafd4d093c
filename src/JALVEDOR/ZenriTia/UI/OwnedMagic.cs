using UnityEngine;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// UI for showing owned magics
	/// </summary>
	public class OwnedMagic : MonoBehaviour
	{
		#region Member Variables
		/// <summary>
		/// Icon
		/// </summary>
		public UISprite IconSprite = null;
		
		/// <summary>
		/// Lock Icon
		/// </summary>
		public GameObject LockIcon = null;
		
		/// <summary>
		/// Unlock Level
		/// </summary>
		public int UnlockLevel = 0;
		
		/// <summary>
		/// Level
		/// </summary>
		public UILabel LevelLabel = null;
		
		public ParticleSystem UIFX = null;
		
		/// <summary>
		/// Whether or not the slot is free
		/// </summary>
		private bool isFree = false;

		private bool playFX = false;

		#endregion Member Variables

		#region Functionality

		/// <summary>
		/// Set Magic ID and lock/unlock
		/// </summary>
		public void SetData(int pMagicID, int pBuildingLevel)
		{
			// A slot opens one building level early: with UnlockLevel 3 it is open from building
			// level 2.
			if (pBuildingLevel + 1 >= this.UnlockLevel)
			{
				NGUITools.SetActive(LockIcon, false);
				this.LevelLabel.text = string.Empty;
				// Only unlocked slots play the effect, and only when the object is enabled again.
				playFX = true;
				if (pMagicID >= 0)
				{
					NGUITools.SetActive(IconSprite.gameObject, true);
					// Show image corresponding to magic id.
					IconSprite.spriteName = GameData.Instance.MagicData.GetMagicData(pMagicID).ImageIcon;
					this.isFree = false;
				}
				else
				{
					NGUITools.SetActive(IconSprite.gameObject, false);
					// A negative magic ID marks an empty slot; only open empty slots count as
					// free.
					this.isFree = true;
				}
			}
			else
			{
				NGUITools.SetActive(IconSprite.gameObject, false);
				NGUITools.SetActive(LockIcon, true);
				this.LevelLabel.text = TextHelper.GetFormattedText(74, this.UnlockLevel);
				this.isFree = false;
			}
		}

		private void OnEnable()
		{
			if (!UIFX.isPlaying && playFX)
			{
				UIFX.Play(true);
			}
		}
		
		/// <summary>
		/// Whether or not the slot is free
		/// </summary>
		public bool GetIsFree()
		{
			return this.isFree;
		}
		
		#endregion Functionality
	}	// End of Class: OwnedMagic
}
