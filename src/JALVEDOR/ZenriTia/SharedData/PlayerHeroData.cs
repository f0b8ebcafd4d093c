/*
 * Keeps the player's heroes in a map keyed by hero ID, tracks hero slot counts, and persists which
 * heroes are locked in PlayerPrefs. heroLockedMap maps each locked hero to the numbered
 * PlayerPrefs slot holding its id, a count key records how many slots are used, and LoadHeroLocked
 * rebuilds the map from them. SetHeroLockedInformation sets a hero's Lock flag and then adds it to
 * or removes it from that persisted list. The paid slot count comes from PlayerData through a
 * subscription made in the constructor.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Item;
using JALVEDOR.DC;
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace JALVEDOR.ZenriTia.SharedData
{
	#region === CLASS PlayerHeroData =================================================
	//
	// -----------------------------------------------------------------------------
	/// <summary>
	/// This class define the data of Hero.
	/// </summary> 
	/// 
	// -----------------------------------------------------------------------------
	public class PlayerHeroData
	{
		private const string PREFIX = "JALVEDOR.ZenriTia.SharedData.PlayerHeroData.";
		public const string PLAYER_HERO_INFO_LIST = PREFIX + "PLAYER_HERO_INFO_LIST";
		public const string OPPONENT_HERO_INFO_LIST = PREFIX + "OPPONENT_HERO_INFO_LIST";
		/// <summary>
		/// PlayerPrefs key holding the number of locked-hero slots; the slots themselves are keyed
		/// "0", "1" and so on, up to that count minus one.
		/// </summary>
		private string pHeroLockedCountId = "HeroLockedCountId";
		
		#region --- VAR HeroLocked-----------------------------------------------------------------------------
		/// <summary>
		/// Maps hero id to PlayerPrefs slot index: {7:0, 12:1} means key "0" holds 7 and key "1"
		/// holds 12. It is public, so writes made from outside skip the persistence done in
		/// AddHeroLocked and RemoveHeroLocked.
		/// </summary>
		public Dictionary<int, int> heroLockedMap;
		
		#endregion
		#region --- VARS ------------------------------------------------------------
		private Dictionary< int, HeroEntity > heroMap;              // key is hero ID
		private int freebieHeroSlotCount;							// freebie hero slot count from server
		private int maxBuyableExtraHeroSlots;						// max purchasable hero slots
		/// <summary>
		/// Set only from PlayerData.ChargeHeroNumber in OnPlayerDataChanged, and 0 until the first
		/// change event.
		/// </summary>
		private int unlockedPaidHeroSlotCount;						// paid hero slot
		#endregion // VARS

		// METHODS: --------------------------------------------------------

		#region --- CONSTRUCTORS ----------------------------------------------------
		//------------------------------------------------------------------
		/// <summary>
		/// Constructor.
		/// </summary>
		/// 
		//------------------------------------------------------------------
		public PlayerHeroData()
		{
			maxBuyableExtraHeroSlots = 0;
			heroLockedMap = new Dictionary<int, int>();
			heroMap = new Dictionary<int, HeroEntity>();
			hireModel = Hero.HeroConsts.Hero_Hire_Model.Gold;
			LoadHeroLocked();
			// Needs DataCenter to return PlayerData under PLAYER_DATA_ID at construction time; the
			// handler keeps unlockedPaidHeroSlotCount in step with ChargeHeroNumber.
			DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).OnDataChanged += OnPlayerDataChanged;
		}
		#endregion // CONSTRUCTORS
		
		#region --- PUBLIC METHODS --------------------------------------------------
		
		public Hero.HeroConsts.Hero_Hire_Model hireModel { get; set; }
		public int HeroRessurrection { get; private set; }
		
		
		
		//------------------------------------------------------------------
		public HeroEntity                                   GetHeroInfoByID(int pHeroID)
		{
			
			if (heroMap.ContainsKey(pHeroID)) {
				HeroEntity data = heroMap[pHeroID];
				return data;
				
			}
			return null;
		}
		//------------------------------------------------------------------
		public HeroEntity                                   GetHeroInfoByHeroBaseId(int pHeroBaseId)
		{
			// Compares the parameter against each entity's HeroSiteID and returns the first match
			// in enumeration order, or null if none match.
			Dictionary<int, HeroEntity>.Enumerator iter = heroMap.GetEnumerator();
			HeroEntity data = null;
			while( iter.MoveNext() )
			{
				if( iter.Current.Value.HeroSiteID ==  pHeroBaseId)
				{
					 data = iter.Current.Value;
					break;
				}
			}
			return data;
		}

		//------------------------------------------------------------------
		public void                                 Clear()
		{
			// LoadHeroLocked runs again below, so the lock list is reread from PlayerPrefs and
			// survives a clear. The freebie and paid slot counts and the PlayerData subscription
			// are kept.
			maxBuyableExtraHeroSlots = 0;
			heroLockedMap.Clear();
			heroMap.Clear();
			hireModel = Hero.HeroConsts.Hero_Hire_Model.Gold;
			LoadHeroLocked();
			HeroRessurrection = 0;
		}
		//------------------------------------------------------------------
		public void                                 SetHeroRessurrection( int pRessurrection )
		{
			// Only raises the value; a smaller or equal number is ignored, and only Clear sets it
			// back to 0.
			if( pRessurrection > HeroRessurrection ){
				HeroRessurrection = pRessurrection;
			}
		}
		
		//------------------------------------------------------------------
		//------------------------------SLOTS-------------------------------
		//------------------------------------------------------------------
		public void                                 SetFreebieHeroSlotCount(int pNumber)
		{
			freebieHeroSlotCount = pNumber;
		}
		//------------------------------------------------------------------
		public int                                 GetFreebieHeroSlotCount()
		{
			return freebieHeroSlotCount;
		}
		//------------------------------------------------------------------
		public void                                 SetMaxBuyableExtraHeroSlots(int pMaxNumber)
		{
			maxBuyableExtraHeroSlots = pMaxNumber;
		}
		//------------------------------------------------------------------
		public int                                 GetMaxBuyableExtraHeroSlots()
		{
			return maxBuyableExtraHeroSlots;
		}
		//------------------------------------------------------------------
		public int                                 GetUnlockedPaidHeroSlotCount()
		{
			return unlockedPaidHeroSlotCount;
		}
		//------------------------------------------------------------------
		public int                                 GetCurrentUsableHeroSlotCount()
		{
			// Usable slots are free plus paid: 3 free and 2 paid give 5. maxBuyableExtraHeroSlots
			// is not part of the sum.
			return freebieHeroSlotCount + unlockedPaidHeroSlotCount;
		}
		//------------------------------------------------------------------
		private void                                 OnPlayerDataChanged(PlayerData pData){
			unlockedPaidHeroSlotCount = pData.ChargeHeroNumber;
		}
		//------------------------------------------------------------------
		//------------------------------End SLOTS-------------------------------
		//------------------------------------------------------------------

		public Dictionary<int, HeroEntity>           GetHeroMap()
		{
			return heroMap;
		}
		//------------------------------------------------------------------
		public int                                          GetHeroCount()
		{
			return heroMap.Count;
		}
		//------------------------------------------------------------------
		public void                                         AddHeroEntity(int pHeroID, HeroEntity pHeroEntity)
		{
			// Adds or replaces, just like ModifyHeroEntity, since both assign through the indexer.
			heroMap[pHeroID] = pHeroEntity;
		}
		//------------------------------------------------------------------
		public void                                         ModifyHeroEntity(int pHeroID, HeroEntity pHeroEntity)
		{
			heroMap[pHeroID] = pHeroEntity;
		}
		//------------------------------------------------------------------
		public void                                         RemoveHeroEntity(int pHeroID)
		{
			heroMap.Remove(pHeroID);
		}
		//------------------------------------------------------------------
		public bool                                         CheckHeroLocked(int pHeroId)
		{
			// Reads the persisted lock list, not HeroEntity.Lock; the two stay in step when locks
			// change through SetHeroLockedInformation.
			bool isHeroLocked = false;
			if(heroLockedMap.ContainsKey(pHeroId))
			{
				isHeroLocked =true;
			}
			return isHeroLocked;
		}
		//------------------------------------------------------------------
		public void                                         SetHeroLockedInformation(int pHeroId, bool  pLocked)
		{
			// Does nothing for an id that is not in the hero map, so no lock is stored for an
			// unknown hero. Otherwise it sets the flag on the stored entity and then appends to or
			// rewrites the persisted slots.
			HeroEntity   hero=GetHeroInfoByID(pHeroId);
			if(hero == null){
				return;
			}
			hero.Lock=pLocked;
			ModifyHeroEntity(pHeroId,hero);
			if(pLocked)
			{
				AddHeroLocked(pHeroId);
			}
			else
			{
				RemoveHeroLocked(pHeroId);
			}
		}
		#endregion // PUBLIC METHODS
		#region --- Private METHODS --------------------------------------------------	
		private string                                 GetStringByPrefabsKey(string pKey)
		{
			string context = null;
			if( PlayerPrefs.HasKey(pKey) )
			{	
				context = PlayerPrefs.GetString(pKey);
			}
			return context;
		}
		//------------------------------------------------------------------
		private int                                 GetIntByPrefabsKey(string pKey)
		{
			// Returns 0 for a missing key, so on first run LoadHeroLocked reads a count of 0, and
			// an absent slot reads as hero id 0.
			int context = 0;
			if( PlayerPrefs.HasKey(pKey) )
			{	
				context = PlayerPrefs.GetInt(pKey);
			}
			return context;
		}
		//------------------------------------------------------------------
		private void                                 SetStringOfPrefabs(string pKey, string pContext)
		{
			PlayerPrefs.SetString(pKey , pContext);
		}
		//------------------------------------------------------------------
		private void                                 SetIntOfPrefabs(string pKey, int pContext)
		{
			PlayerPrefs.SetInt(pKey , pContext);
		}
		//------------------------------------------------------------------
		private void                                 SavePrefabs()
		{
			// Writes the count and flushes PlayerPrefs. The slot keys must be written before this,
			// because LoadHeroLocked trusts the count.
			SetIntOfPrefabs(pHeroLockedCountId, heroLockedMap.Count);
			PlayerPrefs.Save();	
		}
		//------------------------------------------------------------------
		private void                                 DeletePrefabsContextByKey(string pKey)
		{ 
			PlayerPrefs.DeleteKey(pKey);
		}
		//------------------------------------------------------------------
		private void                                 LoadHeroLocked(){
			// Clearing first keeps stale entries from surviving. A later duplicate id overwrites
			// an earlier one, so the map can end up with fewer entries than the stored count.
			heroLockedMap.Clear();
			int pHeroLockedCount=GetIntByPrefabsKey(pHeroLockedCountId);
			int pHeroId=0;
			for( int i=0; i < pHeroLockedCount ; i++)
			{
				pHeroId=GetIntByPrefabsKey(i.ToString());
				heroLockedMap[pHeroId]=i;
			}
		}
		//------------------------------------------------------------------
		private void                                 RemoveHeroLocked(int pHeroId)
		{
			if(!heroLockedMap.ContainsKey(pHeroId)){
				return;	
			}
			// After removing the id, rewrites the remaining ids into slots 0 upward in enumeration
			// order, saves the smaller count and reloads, so each map value again matches its
			// slot. Removing 9 from {7:0, 9:1, 12:2} leaves two slots holding 7 and 12, with a
			// count of 2.
			int count=heroLockedMap.Count;
			DeletePrefabsContextByKey(count.ToString());
			heroLockedMap.Remove(pHeroId);
			Dictionary<int, int>.Enumerator iter=heroLockedMap.GetEnumerator();
			count=0;
			while(iter.MoveNext()){
				SetIntOfPrefabs(count.ToString(), iter.Current.Key);
				count++;
			}
			SavePrefabs();
			LoadHeroLocked();
			
		}
		//------------------------------------------------------------------
		private void                                 AddHeroLocked(int pHeroId)
		{
			// Appends at the next slot index: with two heroes locked, the new id goes to key "2"
			// and the saved count becomes 3.
			int count=heroLockedMap.Count;
			heroLockedMap[pHeroId]=count;
			SetIntOfPrefabs(count.ToString(), pHeroId);
			SavePrefabs();			
		}
		#endregion // PRIVATE METHODS
	}
	#endregion // CLASS PlayerHeroData
	
	#region === CLASS HeroEntity ===
	//
	// -----------------------------------------------------------------------------
	/// <summary>
	/// This class define the data of HeroEntity.
	/// </summary> 
	/// 
	// -----------------------------------------------------------------------------
	public class HeroEntity
	{
		public HeroEntity ()
		{
			Lock = false;
		}

		/// <summary>
		/// Copies every property through Clone; they are all value types, so the copy shares no
		/// state with the original.
		/// </summary>
		public HeroEntity (HeroEntity pOriginal)
		{
			Clone (pOriginal);
		}

		/// <summary>
		/// Uses the hero data id for both ServerIndexId and HeroID, and converts the skill level
		/// into SkillExp for the hero's quality so that CalculateSkillLevel can convert it back.
		/// </summary>
		public HeroEntity (HeroData pData, int pLevel, int pSkillLevel, int pTalentId)
		{
			ServerIndexId = pData.Id;
			HeroID = pData.Id;
			Exp = 0;
			SkillExp = HeroSkillLevelsDataBag.GetSkillExpForSkillLevel (pSkillLevel, pData.Quality);
			Lvl = pLevel;
			SkillId = (ushort)pData.Skill1;
			TalentId = 1;
			DeathEndTime = 0;
			HeroSiteID = 0;
			HeroTowerID = 0;
			Lock = false;
		}
		//------------------------------------------------------------------
		#region --- PROPS -----------------------------------------------------------
		//------------------------------------------------------------------

		/// <summary>
		/// This index id is temporary data, for update server data.
		/// </summary>
		/// <value>The index identifier.</value>
		public int ServerIndexId { get; set; }
		//------------------------------------------------------------------
		public int HeroID { get; set; }
		//------------------------------------------------------------------
		public int Exp { get; set; }						//hero exp
		public int SkillExp{ get; set; }					//skill exp
		public int Lvl { get; set; }						//hero level
		public ushort SkillId { get; set; }					//hero current skill
		public ushort TalentId { get; set; }						//talent on hero
		public double DeathEndTime { get; set; } 				//time remaining until revive, 0 = hero always alive -- all times in seconds
		//------------------------------------------------------------------
		public int HeroSiteID { get; set; }					//reference to building hte hero is in
		
		public ushort HeroTowerID { get; set; }					//plot id
		public bool Lock { get; set; }
		#endregion // PROPS
		
		#region --- PUBLIC METHODS --------------------------------------------------
		/// <summary>
		/// Copies all eleven properties, Lock included.
		/// </summary>
		public void                                 Clone(HeroEntity pOriginal)
		{
			this.ServerIndexId = pOriginal.ServerIndexId;
			this.HeroID = pOriginal.HeroID;
			this.Exp = pOriginal.Exp;
			this.SkillExp = pOriginal.SkillExp;
			this.Lvl = pOriginal.Lvl;
			this.SkillId = pOriginal.SkillId;
			this.TalentId = pOriginal.TalentId;
			this.DeathEndTime = pOriginal.DeathEndTime;
			this.HeroSiteID = pOriginal.HeroSiteID;
			this.HeroTowerID = pOriginal.HeroTowerID;
			this.Lock = pOriginal.Lock;
		}
		//------------------------------------------------------------------
		public int                                  CalculateSkillLevel()
		{
			// Falls back to 1 when GameData has no entry for HeroID; otherwise converts SkillExp
			// into a level using the hero's quality.
			int skillLevel = 1;
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(HeroID);
			if( heroData != null )
			{
				skillLevel = HeroSkillLevelsDataBag.GetSkillLevel( SkillExp, heroData.Quality);
			}
			return skillLevel;
		}
		#endregion // PUBLIC METHODS
	}
	#endregion // CLASS HeroEntity
}
