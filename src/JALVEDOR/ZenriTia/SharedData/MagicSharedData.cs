/*
 * Tracks each magic's level and owned slot, plus the magic being upgraded and its timestamp.
 * Records sit in a list of MagicData found by id. Any lookup by id, including the getters and
 * ConsumeMagic, first adds a record with level -1 and slot -1 if the id is new. Slots 0 to
 * MAX_OWNED_SLOTS - 1 stay packed: ConsumeMagic frees one slot and shifts higher slots down.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData
{
	public class MagicSharedData
	{
		public const string SHARED_DATA = "JALVEDOR.SharedData.MagicSharedData.Data";
		public const int MAX_OWNED_SLOTS = 4;

		private List<MagicData> MagicDataList;

		public MagicSharedData()
		{
			MagicDataList = new List<MagicData>();
			MagicBeingUpgraded = -1;
			MagicUpgradedTimestamp = 0;
		}
		
		public int MagicBeingUpgraded{ get; private set;}
		public int MagicUpgradedTimestamp { get; private set;}
		
		public void Clear()
		{
			ResetData();
            MagicBeingUpgraded = -1;
			MagicUpgradedTimestamp = 0;
		}
		public void ResetData()
		{
		 	MagicDataList.Clear();
		}
		
		public void SetMagicLevel(int pMagicId, int pLevel)
		{
			// Server uses 0-based index.  Client actually shows 1-based index.
			MagicDataList[GetIndexByID(pMagicId)].Level = pLevel;
		}
		
		public void SetMagicSlot(int pSlotId, int pMagicId)
		{
		   	MagicDataList[GetIndexByID(pMagicId)].SlotID = pSlotId;
		}
		
		/// <summary>
		/// Adds 1 to the stored level, so an unknown id reads 0 and a stored 0 reads 1.
		/// </summary>
		public int GetMagicLevel(int pMagicId)
		{
			return MagicDataList[GetIndexByID(pMagicId)].Level + 1;
		}
        
        /// <summary>
        /// Returns -1 if no magic holds the slot or the slot lies outside 0..3.
        /// </summary>
        public int GetSlotMagic(int pSlotId)
        {
            int index = GetIndexBySlot(pSlotId);
            if (index >= 0){
                return MagicDataList[index].MagicID;
            }
            return -1;  // ERROR CODE
        }
		
		/// <summary>
		/// Gives the lowest free slot from 0 to 3, or -1 when all four are taken.
		/// </summary>
		public int GetNextEmptySlotID()
		{
			for(int i = 0; i < MAX_OWNED_SLOTS; i++)
			{
				if(GetIndexBySlot(i)<0)
					return i;
			}
			
			return -1;
		}
		
		public void SetMagicUpgradingInfo(int pMagicId, int pUpgradeTimestamp)
		{
		 	this.MagicBeingUpgraded = pMagicId;
			this.MagicUpgradedTimestamp = pUpgradeTimestamp;
		}
				
		public void UpdateToBlackMarketLevel(int pLevel)
		{
			// Availability is looked up for the level one above the one passed: 0 queries level 1.
			pLevel++;
			List<int> avaliable_list = Data.GameData.Instance.MagicData.GetAvaliableList(pLevel);
			
			for(int i=0;i<avaliable_list.Count;++i)
			{
				MakeAvaliable(avaliable_list[i]);
			}
		}
		
		private void MakeAvaliable(int pMagicID)
		{
			int index = GetIndexByID(pMagicID);
			
			// Only raises -1 to 0, so a magic that already has a level keeps it.
			if(MagicDataList[index].Level < 0)
				MagicDataList[index].Level = 0;
		}
		public bool ConsumeMagic(int pMagicID)
		{
			int index = GetIndexByID(pMagicID);
			int slot_id = MagicDataList[index].SlotID;
			
			if(slot_id < 0)
			{
				return false;
			}
			
			MagicDataList[index].ResetSlot();
						
			// Example: magics in slots 0, 1 and 2; consuming the one in slot 1 moves the slot-2
			// magic to 1, so GetNextEmptySlotID then returns 2.
			for(int i=slot_id+1;i<MAX_OWNED_SLOTS;++i)
			{
				index = GetIndexBySlot(i);
				if(index >= 0)
					MagicDataList[index].SlotID--;
			}
			return true;
		}
		
	
			
		//	Private Functions
		private int GetIndexByID(int pMagicID)
		{
			// Side effect: an unknown id is added here, so the returned index is never -1.
			if(!MagicDataList.Exists(x => x.MagicID == pMagicID))
			{
				MagicDataList.Add(new MagicData(pMagicID));
			}
			
			return MagicDataList.FindIndex(x => x.MagicID == pMagicID);
		}
		
		private int GetIndexBySlot(int pSlotID)
		{
			if(pSlotID < 0 || pSlotID >= MAX_OWNED_SLOTS) return -1;
			
			return MagicDataList.FindIndex(x=> x.SlotID == pSlotID);
		}
		
		private class MagicData
		{
			public int MagicID;
			public int Level;
			public int SlotID;
				
			public MagicData(int pMagicID)
			{
				MagicID = pMagicID;
				Level = -1;
				SlotID = -1;
			}
			
			public void ResetLevel()
			{
				Level = -1;
			}
			public void ResetSlot()
			{
				SlotID = -1;
			}
		}
	}
}
