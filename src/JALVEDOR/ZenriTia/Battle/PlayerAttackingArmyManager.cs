/*
 * Tracks the player's attacking army during a battle: the soldiers per type and level, the heroes
 * and the magics, and which of them is selected for the next drop. Initialize fills the tallies
 * from shared data. Touches on the ground grid then spend the selected soldier, hero or magic, and
 * pick the next selection. The totals are published through a DataCenter container whose
 * NotifyChange is raised after every change. Notification handlers change the selection or mark
 * units killed or revived. Initialize registers these handlers and Dispose removes the same set.
 */
using System;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.DC;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.Battle
{
    public class PlayerAttackingArmyManager
    {

        /// <summary>
        /// Per-camp tally of soldiers by unit info, so that each deployed soldier can be charged to
        /// a camp that still holds one.
        /// </summary>
        private class ArmyCampSoldierData
        {
			private Dictionary<PlayerAttackingArmySharedData.UnitInfo, int> soldierData;

            public ArmyCampSoldierData(int pArmyCampId)
            {
				soldierData = new Dictionary<PlayerAttackingArmySharedData.UnitInfo, int>();
                ArmyCampId = pArmyCampId;
            }

            public int ArmyCampId { get; private set; }

            public bool IsEmpty()
            {
                return soldierData.Count <= 0;
            }
            
			public bool ContainsSoldier(PlayerAttackingArmySharedData.UnitInfo pUnit)
            {
                return soldierData.ContainsKey(pUnit);
            }

			/// <summary>
			/// Adds pQuantity to any count already held for the unit, creating the entry when
			/// absent.
			/// </summary>
			public void AddSoldier(PlayerAttackingArmySharedData.UnitInfo pUnit, int pQuantity)
            {
                int quantityForSoldier = 0;
                if (soldierData.ContainsKey(pUnit))
                {
                    quantityForSoldier = soldierData[pUnit];
                }

                quantityForSoldier += pQuantity;
                soldierData[pUnit] = quantityForSoldier;
            }

			/// <summary>
			/// Decrements by one and drops the key at zero, so a camp with no soldiers reports
			/// IsEmpty. Returns false, changing nothing, when the camp never held this unit.
			/// </summary>
			public bool RemoveSoldier(PlayerAttackingArmySharedData.UnitInfo pUnit)
            {
                bool wasUnitRemoved = false;

                if(soldierData.ContainsKey(pUnit))
                {
                    int quantityForSoldier = soldierData[pUnit];

                    --quantityForSoldier;
                    if (quantityForSoldier <= 0)
                    {
                        soldierData.Remove(pUnit);
                    }
                    else
                    {
                        soldierData[pUnit] = quantityForSoldier;
                    }

                    wasUnitRemoved = true;
                }

                return wasUnitRemoved;
            }
        }


        /// <summary>
        /// Container under which attackingArmyData was registered; NotifyChange on it announces
        /// each selection or tally change.
        /// </summary>
        protected DataContainer<PlayerAttackingArmySharedData> attackingArmyDataContainer;
        protected PlayerAttackingArmySharedData attackingArmyData;
		/// <summary>
		/// Remaining count per soldier type and level, kept in ObscuredInt. RemoveSoldier keeps
		/// entries at zero rather than removing them.
		/// </summary>
		protected Dictionary<PlayerAttackingArmySharedData.UnitInfo, ObscuredInt> soldierData;
		protected List<PlayerAttackingArmySharedData.HeroInfo> heroData;
		protected List<PlayerAttackingArmySharedData.MagicInfo> magicData;
		/// <summary>
		/// Camp id to that camp's tally; a camp is removed once its tally empties.
		/// </summary>
		private Dictionary<int, ArmyCampSoldierData> armyCampSoldierData;

		protected PlayerAttackingArmySharedData.UnitInfo selectedUnit;
		protected PlayerAttackingArmySharedData.MagicInfo selectedMagic;
		/// <summary>
		/// Reusable buffer that GetSortedSoldierData clears and refills on every
		/// GetNextSelectedUnit call.
		/// </summary>
		private List<PlayerAttackingArmySharedData.UnitInfo> auxiliarUnitInfoList = new List<PlayerAttackingArmySharedData.UnitInfo>();
		protected PlayerAttackingArmySharedData.UnitComparer uc = new PlayerAttackingArmySharedData.UnitComparer();

        protected BattleController battleController;

        /// <summary>
        /// Blocks only ground-touch deployments; the selection handlers still run while it is set.
        /// </summary>
        private bool isDeploymentSuspended;

		public PlayerAttackingArmyManager(BattleController pController)
		{
			soldierData = new Dictionary<PlayerAttackingArmySharedData.UnitInfo, ObscuredInt>();
			heroData = new List<PlayerAttackingArmySharedData.HeroInfo>();
			magicData = new List<PlayerAttackingArmySharedData.MagicInfo>();
            armyCampSoldierData = new Dictionary<int, ArmyCampSoldierData>();

            // The shared data gets the same three collections built just above, so later changes
            // to them are made on the objects it was given.
            attackingArmyData = new PlayerAttackingArmySharedData(soldierData, heroData, magicData);
			attackingArmyDataContainer = DataCenter.Instance.CreateData("JALVEDOR.SharedData.PlayerAttackingArmySharedData", attackingArmyData);

			battleController = pController;

            IsInitialized = false;

            isDeploymentSuspended = false;
		}

		public bool IsInitialized { get; protected set; }

        public void SuspendDeployments(bool pSuspend)
        {
            isDeploymentSuspended = pSuspend;
        }

		/// <summary>
		/// Must run after construction and before touches are handled, since it fills the tallies,
		/// selects the first unit and subscribes the handlers that Dispose later removes.
		/// </summary>
		public virtual void Initialize()
		{
            DataContainer<ICollection<int>> armyCampsIdsC = DataCenter.Instance.GetData<ICollection<int>>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS");
            ICollection<int> armyCampsIds = armyCampsIdsC.Data;

            DataContainer<TrainingCenterSharedData> trainingCenterDataC = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data");
            TrainingCenterSharedData trainingCenterData = trainingCenterDataC.Data;

            foreach (int armyCampsId in armyCampsIds)
            {
                DataContainer<ArmyCampSharedData> armyCampData = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(armyCampsId));

                foreach (ArmyCampSharedData.SoldierCompleted soldierCompleted in armyCampData.Data.GetCompletedSoldiers())
                {
                    int soldierId = soldierCompleted.SoldierId;
                    // The training center level is offset by one, so a stored level of 0 yields a
                    // soldier of level 1, and that is the level used as part of the unit key.
                    int level = trainingCenterData.GetLevelForSoldier(soldierCompleted.SoldierId) + 1;
					int quantity = soldierCompleted.Quantity;

                    // A type and level present in several camps merges into one soldierData entry,
                    // while each camp keeps its own share.
                    AddSoldier(soldierId, level, quantity, armyCampsId);
                    
					battleController.MobileUnitManager.PreCacheAttackingSoldiers(soldierId, level, quantity);
                }
            }

            DataContainer<PlayerHeroData> pheroInfoC = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
            PlayerHeroData pheroInfo = pheroInfoC.Data;

            foreach (KeyValuePair<int, HeroEntity> kvp in pheroInfo.GetHeroMap())
            {
                HeroEntity heroEntity = kvp.Value;

                // Heroes with a HeroSiteID of zero or less are skipped entirely and neither added
                // nor pre-cached.
                if (heroEntity.HeroSiteID <= 0)
                {
                    continue;
                }

                int heroSkillLevel = heroEntity.CalculateSkillLevel();
                // The last argument is true while DeathEndTime is still in the future; AddHero
                // then returns without adding the hero, but the hero is still pre-cached below.
                AddHero(heroEntity.ServerIndexId, heroEntity.HeroID, heroEntity.Lvl, heroSkillLevel, heroEntity.TalentId, heroEntity.DeathEndTime > Time.GetCurrentTimeStampSec());
                battleController.MobileUnitManager.PreCacheAttackingHeros(heroEntity.HeroID, heroEntity.Lvl, 1);
            }

            // Heroes are ordered with the same comparer as soldiers, and GetNextSelectedUnit
            // offers them in this list order.
            heroData.Sort(uc);

            DataContainer<MagicSharedData> magicInfoC = DataCenter.Instance.GetData<MagicSharedData>("JALVEDOR.SharedData.MagicSharedData.Data");
			MagicSharedData magicInfo = magicInfoC.Data;

			// Reads four magic slots, 0 through 3; a negative id marks an empty slot, which is
			// skipped.
			for(int k = 0; k < 4; ++k)
			{
				int id = magicInfo.GetSlotMagic(k);

				if(id >= 0)
				{
					int level = magicInfo.GetMagicLevel(id);

					magicData.Add(new PlayerAttackingArmySharedData.MagicInfo(id, level));

					battleController.MagicManager.AddUsableMagic(id, level);
				}
			}

			GangSharedData gangData = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData").Data;

			// Gang flags count as extra magics, but only when the player has a gang and a usable
			// flag, and only flags with uses remaining.
			if(gangData.IsPlayerHaveGang && gangData.PlayerGangFlagInfo.PlayerHasUsableFlag)
			{
				foreach(KeyValuePair<int, JALVEDOR.ZenriTia.SharedData.GangSharedData.GangFlagInfo.FlagTypeAvailabilityInfo> flag in gangData.PlayerGangFlagInfo.AvailableFlagsByMagicID)
				{
					JALVEDOR.ZenriTia.SharedData.GangSharedData.GangFlagInfo.FlagTypeAvailabilityInfo flagInfo = flag.Value;

					if(flagInfo.UsesRemaining > 0)
					{
						magicData.Add(new PlayerAttackingArmySharedData.MagicInfo(flagInfo.MagicID, flagInfo.Level));
						
						battleController.MagicManager.AddUsableMagic(flagInfo.MagicID, flagInfo.Level);
					}
				}
			}

			battleController.MagicManager.PreloadAll();
			// Passing null makes GetNextSelectedUnit start fresh: the first unused hero, otherwise
			// the first soldier with a count above zero, otherwise nothing.
			UpdateSelection(GetNextSelectedUnit(null));

			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_UNDEPLOYED_SOLDIER", SelectUndeployedUnitNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_UNDEPLOYED_HERO", SelectUndeployedHeroNotificationHandler);

			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_DEPLOYED_SOLDIER", SelectDeployedUnitNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_DEPLOYED_HERO", SelectDeployedHeroNotificationHandler);
			
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_MAGIC", SelectMagicNotificationHandler);

            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", SoldierKilledHandler);
            NotificationCenter.Instance.AddListener<int>("HERO_KILLED", HeroKilledHandler);
            NotificationCenter.Instance.AddListener<int>("HERO_REVIVED", HeroRevivedHandler);

            IsInitialized = true;
        }

        private bool IsDeployableArea(Point2D pPoint)
        {
            return !battleController.GroundGrid.IsTileDefend(pPoint, 2);
        }

        /// <summary>
        /// A touch spends the selected soldier or hero when the tile passes the deployable check,
        /// or casts the selected magic when its condition holds. In both cases the next selection
        /// is chosen afterwards. Nothing happens while suspended or when nothing is selected.
        /// </summary>
        public virtual void GroundGridTouchedEventHandler(Point2D pPoint)
		{
            if(isDeploymentSuspended)
            {
                return;
            }

            if (selectedUnit != null)
			{
                // On a refused tile the defended area is shown and an error text replaces any
                // on-screen text; the selection stays as it was.
                if(!IsDeployableArea(pPoint))
                {
                    battleController.BuildingManager.ShowDefendArea(true);
                    OverScreenText.Clear();
                    OverScreenText.Push(TextHelper.GetText(34058), OverScreenText.Intention.Error);
                }
                else
                {
                    PlayerAttackingArmySharedData.UnitInfo nextSelection = null;

                    if(selectedUnit.GetUnitType() == PlayerAttackingArmySharedData.UnitType.Soldier)
                    {
                        // The soldier is charged to the first camp whose tally still holds this
                        // type and level. That camp id goes to the spawned attacker and to the
                        // decrement.
                        ArmyCampSoldierData armyCampSoldierData = FindArmyCampWithSoldier(selectedUnit);
                        battleController.MobileUnitManager.AddAttackerSoldier(pPoint, selectedUnit.Id, selectedUnit.Level, armyCampSoldierData.ArmyCampId, true);
                        SoundFXManager.Instance.PlaySoundFX("Battle_Drop_Unit");
                        nextSelection = UpdateDeployedSoldier(selectedUnit, armyCampSoldierData.ArmyCampId);
                    }
                    else if(selectedUnit.GetUnitType() == PlayerAttackingArmySharedData.UnitType.Hero)
                    {
                        PlayerAttackingArmySharedData.HeroInfo deployedHero = selectedUnit as PlayerAttackingArmySharedData.HeroInfo;
                        battleController.MobileUnitManager.AddAttackerHero(pPoint, deployedHero.Id, deployedHero.ServerIndexId, deployedHero.Level, deployedHero.SkillLevel, deployedHero.TalentId, true);
                        SoundFXManager.Instance.PlaySoundFX("Battle_Drop_Boss");
                        // Listeners hear HERO_DEPLOYED with the hero's Id, not its server index.
                        NotificationCenter.Instance.Notify<int>("HERO_DEPLOYED", selectedUnit.Id);
                        nextSelection = UpdateDeployedHero(selectedUnit);
                    }

                    UpdateSelection(nextSelection);
                }
            }
			else if(selectedMagic != null)
			{
				// A failed condition leaves the magic selected and unused, so the player can touch
				// another point.
				if(battleController.MagicManager.CheckMagicCondition(selectedMagic.Id, selectedMagic.Level, pPoint))
				{
					battleController.MagicManager.DeployMagic(selectedMagic.Id, selectedMagic.Level, pPoint);

					PlayerAttackingArmySharedData.UnitInfo nextSelection = UpdateUsedMagic(selectedMagic);
					UpdateSelection(nextSelection);
				}
			}
		}

        /// <summary>
        /// True when at least one soldier type still has a count above zero or at least one hero
        /// has not been marked used. Both empty gives false.
        /// </summary>
        public bool HasAttackers()
        {
            int soldierAmount = 0;
            int heroAmount = 0;

            foreach (KeyValuePair<PlayerAttackingArmySharedData.UnitInfo, ObscuredInt> kvp in soldierData)
            {
                if ((int)kvp.Value > 0)
                {
                    soldierAmount++;
                }
            }

            foreach (PlayerAttackingArmySharedData.HeroInfo heroInfo in heroData)
            {
                if (!heroInfo.isUsed)
                {
                    heroAmount++;
                }
            }

            return soldierAmount > 0 || heroAmount > 0;
        }

        /// <summary>
        /// The lookup with a fresh UnitInfo finds an existing entry only through UnitInfo's own
        /// equality. When found, the old key is removed and the new instance takes its place,
        /// carrying the summed count through SetAlive. Example: 5 level-2 soldiers from camp 1,
        /// then 3 from camp 2, give a total of 8, while the camps hold 5 and 3.
        /// </summary>
        protected void AddSoldier(int pSoldierId, int pLevel, int pQuantity, int pArmyCampId)
        {
            PlayerAttackingArmySharedData.UnitInfo soldierInfo = new PlayerAttackingArmySharedData.UnitInfo(pSoldierId, pLevel);
            int soldierQuantity = 0;

            if (soldierData.ContainsKey(soldierInfo))
            {
                soldierQuantity = soldierData[soldierInfo];
                soldierData.Remove(soldierInfo);
            }

            soldierQuantity += pQuantity;
            soldierInfo.SetAlive(soldierQuantity);

            soldierData[soldierInfo] = soldierQuantity;

            AddSoldierToArmyCampData(soldierInfo, pQuantity, pArmyCampId);
        }

        /// <summary>
        /// Virtual so a subclass can change how camp shares are recorded; the base version creates
        /// a camp tally on first use.
        /// </summary>
        protected virtual void AddSoldierToArmyCampData(PlayerAttackingArmySharedData.UnitInfo pInfo, int pQuantity, int pArmyCampId)
        {
            ArmyCampSoldierData armyCampData = null;

            if(armyCampSoldierData.ContainsKey(pArmyCampId))
            {
                armyCampData = armyCampSoldierData[pArmyCampId];
            }
            else
            {
                armyCampData = new ArmyCampSoldierData(pArmyCampId);
                armyCampSoldierData[pArmyCampId] = armyCampData;
            }

            armyCampData.AddSoldier(pInfo, pQuantity);
        }

		/// <summary>
		/// The soldierData indexer throws KeyNotFoundException when the type and level were never
		/// added. The count stops at zero, and the entry stays in place so selection can skip it.
		/// </summary>
		protected void RemoveSoldier(int pSoldierId, int pLevel, int pArmyCampId)
		{
            PlayerAttackingArmySharedData.UnitInfo soldierInfo = new PlayerAttackingArmySharedData.UnitInfo(pSoldierId, pLevel);
            int quantity = soldierData[soldierInfo];

			--quantity;
			if(quantity <= 0)
			{
				soldierData[soldierInfo] = 0;
			}
			else
			{
				soldierData[soldierInfo] = quantity;
			}

            RemoveSoldierFromArmyCampData(soldierInfo, pArmyCampId);
		}

		/// <summary>
		/// Throws KeyNotFoundException when the camp id has no tally. An empty tally is removed, so
		/// later camp lookups no longer see it.
		/// </summary>
		protected virtual void RemoveSoldierFromArmyCampData(PlayerAttackingArmySharedData.UnitInfo pInfo, int pArmyCampId)
		{
            ArmyCampSoldierData armyCampData = armyCampSoldierData[pArmyCampId];

            armyCampData.RemoveSoldier(pInfo);

            if(armyCampData.IsEmpty())
            {
                armyCampSoldierData.Remove(armyCampData.ArmyCampId);
            }
		}

        private ArmyCampSoldierData FindArmyCampWithSoldier(PlayerAttackingArmySharedData.UnitInfo pInfo)
        {
            ArmyCampSoldierData armyCampDataFound = null;

            foreach (KeyValuePair<int, ArmyCampSoldierData> kvp in armyCampSoldierData)
            {
                if(kvp.Value.ContainsSoldier(pInfo))
                {
                    armyCampDataFound = kvp.Value;
                    break;
                }
            }

            return armyCampDataFound;
        }

        /// <summary>
        /// The comparer fixes the order in which soldiers are offered when the next selection is
        /// chosen; entries with zero count are included.
        /// </summary>
        private void GetSortedSoldierData(List<PlayerAttackingArmySharedData.UnitInfo> pOutputList)
		{
            pOutputList.Clear();

			foreach(KeyValuePair<PlayerAttackingArmySharedData.UnitInfo, ObscuredInt> kvp in soldierData)
			{
				pOutputList.Add(kvp.Key);
			}

            pOutputList.Sort(uc);
        }

        /// <summary>
        /// The camp id is ignored; every soldier entry receives Kill with pID, and any matching is
        /// left to UnitInfo.
        /// </summary>
        protected void SoldierKilledHandler(int pArmycampId, int pID)
        {
            foreach (KeyValuePair<PlayerAttackingArmySharedData.UnitInfo, ObscuredInt> kvp in soldierData)
            {
                kvp.Key.Kill(pID);
            }
            attackingArmyDataContainer.NotifyChange();
        }

		protected void AddHero(int pServerIndexId, int pHeroId, int pLevel, int pSkillLevel, int pTalentId, bool pIsDead)
		{
            if(pIsDead)
            {
                return;
            }
            
            PlayerAttackingArmySharedData.HeroInfo heroInfo = new PlayerAttackingArmySharedData.HeroInfo(pServerIndexId, pHeroId, pLevel, pSkillLevel, pTalentId);

			heroData.Add(heroInfo);
		}

		private void RemoveHero(PlayerAttackingArmySharedData.HeroInfo pHero)
		{
			heroData.Find(x => x == pHero).SetUsed();
		}

		private bool HasHero(int pServerIndexId)
		{
			bool hasHero = false;

			for(int k = 0; k < heroData.Count; ++k)
			{
				hasHero = heroData[k].ServerIndexId == pServerIndexId;
				if(hasHero)
				{
					break;
				}
			}

			return hasHero;
		}

		/// <summary>
		/// A non-negative id is looked up in the player's hero list to get its HeroID. A negative
		/// id encodes the HeroID directly as -(id + 2), so -5 gives 3 and -2 gives 0. Every hero
		/// entry then receives Kill with that id.
		/// </summary>
		protected void HeroKilledHandler(int pUniqueID)
		{
            int heroID;
            if (pUniqueID >= 0)
            {
                DataContainer<PlayerHeroData> pheroDM = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
                HeroEntity heroInfo = pheroDM.Data.GetHeroInfoByID(pUniqueID);
                heroID = heroInfo.HeroID;
            }
            else
            {
                // Same negative-id mapping as in HeroRevivedHandler; both must stay in step with
                // whoever raises these notifications.
                heroID = (pUniqueID + 2) * -1;
            }

            for (int i = 0; i < heroData.Count; ++i)
            {
                heroData[i].Kill(heroID);
            }
            attackingArmyDataContainer.NotifyChange();
		}

		/// <summary>
		/// Uses the same id mapping as HeroKilledHandler. List.Find returns the first hero whose Id
		/// matches, so each pass sets that one entry alive with 1, and any further hero with the
		/// same Id is left unchanged.
		/// </summary>
		protected void HeroRevivedHandler(int pUniqueID)
		{
            int heroID;
            if (pUniqueID >= 0)
            {
                DataContainer<PlayerHeroData> pheroDM = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
                HeroEntity heroInfo = pheroDM.Data.GetHeroInfoByID(pUniqueID);
                heroID = heroInfo.HeroID;
            }
            else
            {
                heroID = (pUniqueID + 2) * -1;
            }


            for (int i = 0; i < heroData.Count; ++i)
            {
                var tempHero = heroData.Find(x => x.Id == heroID);
                if (tempHero != null)
                {
                    tempHero.SetAlive(1);
                }
            }
            attackingArmyDataContainer.NotifyChange();
        }

		protected void AddMagic(int pMagicId, int pLevel)
		{
			PlayerAttackingArmySharedData.MagicInfo magicInfo = new PlayerAttackingArmySharedData.MagicInfo(pMagicId, pLevel);
			magicData.Add(magicInfo);
		}

		/// <summary>
		/// Marks only the first magic with a matching Id as used; a slot magic and a flag sharing
		/// an Id are told apart only by list order.
		/// </summary>
		private void UseMagic(PlayerAttackingArmySharedData.MagicInfo pMagic)
		{
			for(int k = 0; k < magicData.Count; ++k)
			{
				if(magicData[k].Id == pMagic.Id)
				{
					magicData[k].SetAsUsed();
					break;
				}
			}
		}

		protected void SelectUndeployedUnitNotificationHandler(int pID)
		{
			UpdateSelection(attackingArmyData.GetUnit(pID));
		}

		/// <summary>
		/// Selecting a hero then tries to cast the current magic on that hero, if the hero is
		/// already on the field.
		/// </summary>
		protected void SelectUndeployedHeroNotificationHandler(int pServerIndexId)
		{
			UpdateSelection(attackingArmyData.GetHero(pServerIndexId));

			TargetSelectedMagicOnHero(pServerIndexId);
		}

		protected void SelectDeployedUnitNotificationHandler(int pID)
		{
		}

		protected void SelectDeployedHeroNotificationHandler(int pServerIndexId)
		{
			TargetSelectedMagicOnHero(pServerIndexId);
		}

		protected void SelectMagicNotificationHandler(int pMagicId)
		{
			UpdateSelection(attackingArmyData.GetMagicInfo(pMagicId));
		}

		/// <summary>
		/// Casts only when the server index maps to a hero already on the field, a magic is
		/// selected and its condition accepts that hero. After a cast the magic is marked used and
		/// a new unit is selected.
		/// </summary>
		private void TargetSelectedMagicOnHero(int pServerIndexId)
		{
			BattleHeroContainer heroContainer = battleController.MobileUnitManager.GetAttackerHeroes();
			BattleHeroMobileUnit battleHero = heroContainer.GetHeroByServerIndex(pServerIndexId);

			if(battleHero != null)
			{
				if(selectedMagic != null)
				{
					if(battleController.MagicManager.CheckMagicCondition(selectedMagic.Id, selectedMagic.Level, battleHero))
					{
						battleController.MagicManager.DeployMagic(selectedMagic.Id, selectedMagic.Level, battleHero);

						PlayerAttackingArmySharedData.UnitInfo nextSelection = UpdateUsedMagic(selectedMagic);
						UpdateSelection(nextSelection);
					}
				}
			}
		}

		/// <summary>
		/// Selecting a unit clears any selected magic, and the magic overload clears the unit, so
		/// at most one of the two is set. Each change is pushed to the shared data and then
		/// announced.
		/// </summary>
		protected void UpdateSelection(PlayerAttackingArmySharedData.UnitInfo pNewSelection)
		{
			selectedUnit = pNewSelection;
			selectedMagic = null;

			attackingArmyData.UpdateSelected(pNewSelection);
			attackingArmyDataContainer.NotifyChange();
		}

		protected void UpdateSelection(PlayerAttackingArmySharedData.MagicInfo pNewSelection)
		{
			selectedUnit = null;
			selectedMagic = pNewSelection;

			attackingArmyData.UpdateSelected(pNewSelection);
			attackingArmyDataContainer.NotifyChange();

            battleController.MagicManager.CheckMagicCondition(pNewSelection.Id, pNewSelection.Level, Point2D.zero);
		}

		/// <summary>
		/// The next call sees the reduced count, so the same soldier stays selected while any
		/// remain.
		/// </summary>
		protected PlayerAttackingArmySharedData.UnitInfo UpdateDeployedSoldier(PlayerAttackingArmySharedData.UnitInfo pSelectedUnit, int pArmyCampId)
		{
			RemoveSoldier(pSelectedUnit.Id, pSelectedUnit.Level, pArmyCampId);

			PlayerAttackingArmySharedData.UnitInfo nextSelection = GetNextSelectedUnit(pSelectedUnit);
            return nextSelection;
		}

		/// <summary>
		/// The hero is only marked used, not removed, so GetNextSelectedUnit and HasAttackers skip
		/// it.
		/// </summary>
		protected PlayerAttackingArmySharedData.UnitInfo UpdateDeployedHero(PlayerAttackingArmySharedData.UnitInfo pSelectedUnit)
		{
			RemoveHero(pSelectedUnit as PlayerAttackingArmySharedData.HeroInfo);

			PlayerAttackingArmySharedData.UnitInfo nextSelection = GetNextSelectedUnit(pSelectedUnit);

			return nextSelection;
		}

		protected PlayerAttackingArmySharedData.UnitInfo UpdateUsedMagic(PlayerAttackingArmySharedData.MagicInfo pSelectedMagic)
		{
			UseMagic(pSelectedMagic);
			
			PlayerAttackingArmySharedData.UnitInfo nextSelection = GetNextSelectedUnit(null);

			return nextSelection;
		}

		/// <summary>
		/// Keeps the current selection only when it is a soldier with count above zero. Otherwise
		/// it returns the first unused hero in heroData order, then the first soldier in comparer
		/// order with a count above zero, and null when none remain. Example: after the last
		/// soldier of a type is dropped its count is 0, so an unused hero is chosen if there is
		/// one.
		/// </summary>
		protected PlayerAttackingArmySharedData.UnitInfo GetNextSelectedUnit(PlayerAttackingArmySharedData.UnitInfo pCurrentSelection)
		{
			PlayerAttackingArmySharedData.UnitInfo nextSelection = null;

            // sortedHeroes refers to heroData itself, already sorted in Initialize, rather than to
            // a sorted copy.
            List<PlayerAttackingArmySharedData.HeroInfo> sortedHeroes = heroData;
            List<PlayerAttackingArmySharedData.UnitInfo> sortedUnitList = auxiliarUnitInfoList;
            GetSortedSoldierData(sortedUnitList);

            if (pCurrentSelection != null && soldierData.ContainsKey(pCurrentSelection) && soldierData[pCurrentSelection] > 0)
			{
				nextSelection = pCurrentSelection;
			}
			else
			{
				for(int k = 0; k < sortedHeroes.Count; ++k)
				{
					if(!heroData[k].isUsed)
					{
						return heroData[k];
					}
				}

                for (int k = 0; k < sortedUnitList.Count; ++k)
                {
                    if(soldierData[sortedUnitList[k]] > 0)
                    {
                        return sortedUnitList[k];
                    }
                }
			}

			return nextSelection;
		}

		/// <summary>
		/// Removes exactly the listeners Initialize added, with the same keys and handlers, so they
		/// stop reaching this manager.
		/// </summary>
		public virtual void Dispose()
		{
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_UNDEPLOYED_SOLDIER", SelectUndeployedUnitNotificationHandler);
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_UNDEPLOYED_HERO", SelectUndeployedHeroNotificationHandler);

			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_DEPLOYED_SOLDIER", SelectDeployedUnitNotificationHandler);
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_DEPLOYED_HERO", SelectDeployedHeroNotificationHandler);
			
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_MAGIC", SelectMagicNotificationHandler);

            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", SoldierKilledHandler);
            NotificationCenter.Instance.RemoveListener<int>("HERO_KILLED", HeroKilledHandler);
            NotificationCenter.Instance.RemoveListener<int>("HERO_REVIVED", HeroRevivedHandler);
        }
	}
}
