/*
 * Shows one unit's health bar above a building, soldier or hero in battle, and for heroes also an
 * energy bar and a talent icon. One of the InitFor methods picks the bar and sprites for the kind,
 * then Init subscribes to the shared battle data, reads the unit's current values and sets the
 * offsets. Each data change feeds SetData, which turns health and energy into bar fractions and
 * decides which parts are visible. When the unit's ID disappears from the data, Remove tells the
 * owner through the callback, unsubscribes and returns the object to BattlePool.
 */
using UnityEngine;

using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.UI
{
    public class TargetFollowingStatus : TargetFollowingUI
    {
        [SerializeField]
        UIProgressBar HeroHealthBar;
        
        [SerializeField]
        UIProgressBar HeroEnergyBar;

        [SerializeField]
        UIProgressBar SoldierHealthBar;

        [SerializeField]
        UIProgressBar BuildingHealthBar;

        /// <summary>
        /// Points at the hero, soldier or building bar chosen by the InitFor method. SetData and
        /// OnUpdate write through it, so an InitFor call must come first.
        /// </summary>
        UIProgressBar HealthBar;

        [SerializeField]
        GameObject HeroUI;

        [SerializeField]
        GameObject SoldierUI;

        [SerializeField]
        GameObject BuildingUI;

        [SerializeField]
        UILabel HeroLevel;

        [SerializeField]
        UISprite BuildingSprite;

        [SerializeField]
        UISprite HeroHpBarSprite;

        [SerializeField]
        UISprite SoldierHpBarSprite;

        [SerializeField]
        UISprite TalentSprite;

        [SerializeField]
        GameObject UIFXPrefab;

        /// <summary>
        /// Created once under the talent icon on the first InitForHero, then reused for later
        /// heroes on the same pooled object.
        /// </summary>
        ParticleSystem UIFX;

        int ID = 0;

        StatusType type = StatusType.Building;

        DC.DataContainer<SharedData.BattleData> battleDataContainer;

        DeleteCallback deleteCallback;

        /// <summary>
        /// Set only by InitForHero. While true, every bar stays hidden until OnUpdate sees the
        /// hero's target active.
        /// </summary>
        bool isWaitingForEnabledTarget = false;

        public delegate void DeleteCallback(int ID, StatusType type);

        public enum StatusType
        {
            Building,
            Soldier,
            Hero
        }

        public void InitForBuilding(int pID, bool pIsPlayer, DeleteCallback pCallBack)
        {
            HealthBar = BuildingHealthBar;

            string spriteName = pIsPlayer ? "soldier_hp_meter" : "building_enemy_hp_meter";
            BuildingSprite.spriteName = spriteName;
            

            // Set before Init so Init's offset calculation starts from this height.
            SpaceOffsetY = 1.0f;

            Init(pID, StatusType.Building, pCallBack);
        }

        public void InitForSoldier(int pID, bool pIsPlayer, DeleteCallback pCallBack)
        {
            HealthBar = SoldierHealthBar;

            SoldierHpBarSprite.spriteName = pIsPlayer ? "soldier_hp_meter" : "soldier_enemy_hp_meter";


            SpaceOffsetY = 1.0f;

            Init(pID, StatusType.Soldier, pCallBack);
        }

        public void InitForHero(int pID, int pLevel, int pTalentId, bool pIsPlayer, DeleteCallback pCallBack)
        {
            HealthBar = HeroHealthBar;

            HeroHpBarSprite.spriteName = pIsPlayer ? "hero_hp_meter" : "hero_enemy_hp_meter";
            

            HeroLevel.text = pLevel.ToString();

            // When no talent is found, the icon keeps the sprite it had before.
            HeroTalentData tHeroTalentData = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(pTalentId);
            if (tHeroTalentData != null)
            {
                TalentSprite.spriteName = tHeroTalentData.Icon;
            }

            // Heroes sit higher than other units; a flying hero ends at 1.5 + 3.9 = 5.4 after
            // Init.
            SpaceOffsetY = 1.5f;
            HealthBar.value = 1.0f;
            HeroEnergyBar.value = 0.0f;

            isWaitingForEnabledTarget = true;

            if (UIFX == null)
            {
                UIFX = NGUITools.AddChild(TalentSprite.gameObject, UIFXPrefab).GetComponent<ParticleSystem>();
            }

            // Subscribes on each InitForHero call; Remove and OnDestroy take the listener off.
            NC.NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_TALENT", OnTalentFired);
            Init(pID, StatusType.Hero, pCallBack);
        }

        void Init(int pID, StatusType pType, DeleteCallback pCallBack)
        {
            // HeroUI always starts hidden; for heroes, OnUpdate shows it once the target is
            // active.
            NGUITools.SetActive(HeroUI, false);
            NGUITools.SetActive(SoldierUI, pType == StatusType.Soldier);
            NGUITools.SetActive(BuildingUI, pType == StatusType.Building);

            UIUtil.SetActive(gameObject, true);

            isUpdatingPosition = true;
            ID = pID;
            type = pType;
            deleteCallback = pCallBack;

            battleDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<SharedData.BattleData>("JALVEDOR.SharedData.BattleData");
            battleDataContainer.OnDataChanged += BattleDataChangeHandler;

            // Applies the current values at once. If the ID is already gone, this calls Remove and
            // the check below returns before any offsets are set.
            BattleDataChangeHandler(battleDataContainer.Data);

            SharedData.BattleData tData = battleDataContainer.Data;
            if ((pType == StatusType.Building && !tData.BuildingData.ContainsKey(ID))
                || (pType == StatusType.Soldier && !tData.SoldierData.ContainsKey(ID))
                || (pType == StatusType.Hero && !tData.HeroData.ContainsKey(ID)))
            {
                return;
            }

            ScreenOffsetY = 25.0f;

            bool isAir = false;

            // Only soldiers and heroes are checked for flying movement, so buildings keep the base
            // offset. For example, a flying soldier goes from 1.0 to 4.9.
            if (pType == StatusType.Soldier)
            {
                int tSoldierId = battleDataContainer.Data.SoldierData[ID].SoldierID;

                isAir |= GameData.Instance.SoldierData.GetSoldierData(tSoldierId).Move_Type == UnitType.Air;
            }
            else if (pType == StatusType.Hero)
            {
                int tHeroTypeId = battleDataContainer.Data.HeroData[ID].TypeId;
                
                isAir |= GameData.Instance.HeroData.GetHeroData(tHeroTypeId).MoveType == UnitType.Air;

            }

            // offset flying units so that they are above the arrow
            if (isAir)
            {
                SpaceOffsetY += 3.9f;
            }

            // Reapplies the offsets because SetToStageTarget ran before this Init set them, then
            // asks the manager to place the bar at once.
            followingData.SetOffsets(SpaceOffsetX, SpaceOffsetY, SpaceOffsetZ, ScreenOffsetX, ScreenOffsetY);
            manager.UpdateSingleItem(followingData);

        }

        void OnTalentFired(int pHeroID, int pTalentID)
        {
            // Plays the talent effect only for the hero this bar follows; Clear removes live
            // particles so the effect restarts from empty.
            if (ID == pHeroID)
            {
                UIFX.Clear();
                UIFX.Play();
            }
        }

        void BattleDataChangeHandler(SharedData.BattleData pData)
        {
            // Each kind looks up its own dictionary, and a missing ID means the unit is gone, so
            // the bar removes itself.
            switch (type)
            {
                case StatusType.Building:

                    if (pData.BuildingData.ContainsKey(ID))
                    {
						SetData(pData.BuildingData[ID].Health, pData.BuildingData[ID].MaxHealth);
                    }
                    else
                    {
                        Remove();
                    }

                    break;

                case StatusType.Soldier:
                    
                    if (pData.SoldierData.ContainsKey(ID))
                    {
						SetData(pData.SoldierData[ID].Health, pData.SoldierData[ID].MaxHealth);
                    }
                    else
                    {
                        Remove();
                    }

                    break;

                case StatusType.Hero:

                    if (pData.HeroData.ContainsKey(ID))
                    {
                        SetData(pData.HeroData[ID].Health, pData.HeroData[ID].MaxHealth, pData.HeroData[ID].Energy, pData.HeroData[ID].MaxEnergy);
                    }
                    else
                    {
                        Remove();
                    }

                    break;
            }
        }

        void Remove()
        {
            // The owner is told first so it drops the ID before the object goes back to the pool.
            if (deleteCallback != null)
            {
                deleteCallback.Invoke(ID, type);
            }

            if (battleDataContainer != null)
            {
                battleDataContainer.OnDataChanged -= BattleDataChangeHandler;
            }

            NC.NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_TALENT", OnTalentFired);
            	
			// Clears the target references, so Update stops registering this bar for group updates
			// while it sits in the pool.
			followingData.Dispose();
            BattlePool.Instance.Despawn(gameObject);
        }

        public void SetData(float pCurrentHealth, float pMaxHealth)
        {
            // Non-heroes pass an energy of -1 out of 1, giving an energy fraction of -1 that keeps
            // the energy bar and hero UI hidden.
            SetData(pCurrentHealth, pMaxHealth, -1.0f, 1.0f);

        }

        public void SetData(float pCurrentHealth, float pMaxHealth, float pCurrentEnergy, float pMaxEnergy)
        {

            // A zero maximum gives a fraction of 0 instead of a division by zero. For example, 250
            // of 500 health gives 0.5.
            float healthPercent = pMaxHealth != 0 ? pCurrentHealth / pMaxHealth : 0;
            float energyPercent = pMaxEnergy != 0 ? pCurrentEnergy / pMaxEnergy : 0;

            // The health bar shows only when health is above 0, the bar is not waiting, and either
            // health is below full or the unit is a hero. So a building at 500 of 500 with energy
            // -1 is hidden, while a hero at full health is shown.
            HealthBar.value = healthPercent;
            HeroEnergyBar.value = energyPercent;


            //hide stauts bar if health is zero or it is full or the unit is a hero and its health is 0         
            UIUtil.SetActive(HealthBar.gameObject, healthPercent > 0 && (healthPercent < 1 || energyPercent >= 0) && !isWaitingForEnabledTarget);
            UIUtil.SetActive(HeroEnergyBar.gameObject, energyPercent >= 0 && healthPercent > 0 && !isWaitingForEnabledTarget);

            UIUtil.SetActive(HeroUI, energyPercent >= 0 && healthPercent > 0 && !isWaitingForEnabledTarget);

            // Position tracking follows the health bar, so a hidden bar stops asking the manager
            // for updates.
            isUpdatingPosition = HealthBar.gameObject.activeSelf;
        }

        protected override void OnUpdate()
        {
            // Runs once per InitForHero: when the hero's target becomes active, it reapplies the
            // stored fractions, passing maxima of 1 so they go through unchanged.
            if (isWaitingForEnabledTarget && followingData.IsTargetEnabled())
            {
                isWaitingForEnabledTarget = false;

                SetData(HealthBar.value, 1.0f, HeroEnergyBar.value, 1.0f);
                UIUtil.SetActive(HeroUI, true);
            }
        }

        protected override void OnDestroy()
        {
            // The null check covers objects destroyed before any Init ran.
            if (battleDataContainer != null)
            {
                battleDataContainer.OnDataChanged -= BattleDataChangeHandler;
            }
            NC.NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_TALENT", OnTalentFired);

            base.OnDestroy();
        }

    }

}
