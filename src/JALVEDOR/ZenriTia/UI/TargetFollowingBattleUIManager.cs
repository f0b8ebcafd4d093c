/*
 * Creates and tracks a pooled health bar for every building, soldier and hero in the shared battle
 * data, and hides itself when a PvP or mission battle finishes. Awake subscribes to the battle
 * data container and replays its current value, so each data change runs BattleDataChangeHandler,
 * which spawns bars through CreateStatusBar for IDs it has not seen yet. Three ID lists hold the
 * units that already own a bar. Each bar reports back through StatusBarRemovedCallback when its
 * unit leaves the data, which frees the ID so a returning unit gets a new bar. OnDestroy undoes
 * the subscriptions made in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using JALVEDOR.Core;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{

    public class TargetFollowingBattleUIManager : TargetFollowingUIManagerBase
    {
        /// <summary>
        /// Prefab registered once with BattlePool and spawned for every bar.
        /// </summary>
        [SerializeField]
        GameObject StatusBarPrefab;

        /// <summary>
        /// Set on the first handled data change that has a camera; it guards both the pool
        /// registration and the creation of building bars.
        /// </summary>
        bool hasRegisteredToPool = false;

        /// <summary>
        /// IDs that currently own a bar, one list per unit kind. An ID is added when its bar is
        /// spawned and removed by StatusBarRemovedCallback, which keeps a later change from
        /// spawning a second bar for the same unit.
        /// </summary>
        List<int> buildingBarIDs = new List<int>();
        List<int> soldierBarIDs = new List<int>();
        List<int> heroBarIDs = new List<int>();

        DC.DataContainer<SharedData.BattleData> battleDataContainer;

        protected override void Awake()
        {
            base.Awake();

            // Listen For Changes
            battleDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<SharedData.BattleData>("JALVEDOR.SharedData.BattleData");
            battleDataContainer.OnDataChanged += BattleDataChangeHandler;

            // Runs the handler on the data already present, so units that exist before the next
            // change still get bars.
            BattleDataChangeHandler(battleDataContainer.Data);

            NC.NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
            NC.NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
        }

        void BattleDataChangeHandler(SharedData.BattleData pData)
        {
            // Without data or a battle camera nothing is spawned and the registration flag stays
            // unset, so the first call that has a camera does the one-time work.
            if (pData == null || pData.BattleCamera == null)
            {
                return;
            }

            TargetFollowingStatus tBar;

            Dictionary<int, BuildingSharedBattleData>.Enumerator tBuildingDataIterator = pData.BuildingData.GetEnumerator();
            Dictionary<int, HeroSharedBattleData>.Enumerator tHeroDataIterator = pData.HeroData.GetEnumerator();
            Dictionary<int, SoldierSharedBattleData>.Enumerator tSoldierDataIterator = pData.SoldierData.GetEnumerator();

            // The pool is sized from the unit counts at this first call plus a fixed 246; for
            // example 20 buildings, 30 soldiers and 2 heroes register 52 + 246 = 298 instances.
            if (!hasRegisteredToPool)
            {
                int count = 0;
                count += pData.BuildingData.Count;
                count += pData.SoldierData.Count;
                count += pData.HeroData.Count;

                BattlePool.Instance.RegisterPrefab(StatusBarPrefab, count + 240 + 6);
                hasRegisteredToPool = true;

                // Building bars are created only inside this one-time branch, so buildings that
                // appear in later changes get no bar here.
                while (tBuildingDataIterator.MoveNext())
                {
                    if (!buildingBarIDs.Contains(tBuildingDataIterator.Current.Key))
                    {
                        tBar = CreateStatusBar(tBuildingDataIterator.Current.Value.Transform, pData.BattleCamera);
                        tBar.InitForBuilding(tBuildingDataIterator.Current.Key, tBuildingDataIterator.Current.Value.IsPlayer, StatusBarRemovedCallback);
                        
                        buildingBarIDs.Add(tBuildingDataIterator.Current.Key);
                    }
                }
            }

            // Soldiers and heroes are scanned on every change, and the ID lists skip units that
            // already have a bar.
            while (tSoldierDataIterator.MoveNext())
            {

                if (!soldierBarIDs.Contains(tSoldierDataIterator.Current.Key))
                {
                    tBar = CreateStatusBar(tSoldierDataIterator.Current.Value.Transform, pData.BattleCamera);
                    tBar.InitForSoldier(tSoldierDataIterator.Current.Key, tSoldierDataIterator.Current.Value.IsPlayer, StatusBarRemovedCallback);

                    soldierBarIDs.Add(tSoldierDataIterator.Current.Key);
                }
            }

            while (tHeroDataIterator.MoveNext())
            {
                if (!heroBarIDs.Contains(tHeroDataIterator.Current.Key))
                {
                    tBar = CreateStatusBar(tHeroDataIterator.Current.Value.Transform, pData.BattleCamera);
                    tBar.InitForHero(tHeroDataIterator.Current.Key, tHeroDataIterator.Current.Value.Level, tHeroDataIterator.Current.Value.TalentId, tHeroDataIterator.Current.Value.IsPlayer, StatusBarRemovedCallback);


                    heroBarIDs.Add(tHeroDataIterator.Current.Key);
                }
            }
        }

        void BattleFinishedNotificationHandler(BattleResultData pData)
        {
            // Deactivates the manager's own object; the subscriptions stay in place until
            // OnDestroy.
            NGUITools.SetActive(this.gameObject, false);
        }

        void StatusBarRemovedCallback(int pID, TargetFollowingStatus.StatusType type)
        {
            // Drops the ID from the list for its kind so the same ID can get a fresh bar if it
            // shows up again; an ID not in the list is ignored.
            switch (type)
            {
                case TargetFollowingStatus.StatusType.Building:
                    if (buildingBarIDs.Contains(pID))
                    {
                        buildingBarIDs.Remove(pID);
                    }
                    break;
                case TargetFollowingStatus.StatusType.Hero:
                    if (heroBarIDs.Contains(pID))
                    {
                        heroBarIDs.Remove(pID);
                    }
                    break;
                case TargetFollowingStatus.StatusType.Soldier:
                    if (soldierBarIDs.Contains(pID))
                    {
                        soldierBarIDs.Remove(pID);
                    }
                    break;
            }
        }

        TargetFollowingStatus CreateStatusBar(Transform pTarget, Camera pCamera)
        {
            // Bars are spawned before the caller runs InitForBuilding, InitForSoldier or
            // InitForHero, so the offsets applied here come from the instance's current fields and
            // are applied again by Init.
            TargetFollowingStatus tBar = BattlePool.Instance.SpawnFollowingStatusBar(StatusBarPrefab, gameObject);
            tBar.SetToStageTarget(pTarget, pCamera, HUDCamera, uiScale, this);

            return tBar;
        }

        protected override void OnDestroy()
        {
            // Takes off the same container handler and notification listeners that Awake
            // registered, before the base teardown.
            battleDataContainer.OnDataChanged -= BattleDataChangeHandler;

            NC.NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
            NC.NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);

            base.OnDestroy();
        }

    }
}
