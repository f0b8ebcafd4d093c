/*
 * Holds the magics available in a battle and deploys them. AddUsableMagic creates each magic
 * through the factory, sharing one TargetingHelper and one updater that Update advances.
 * CheckMagicCondition and DeployMagic find a magic by ID, using the first match in list order.
 * Deploy calls write to the battle recorder before the lookup. They then call PreStartMagic and
 * raise MagicDeployed with a target ID, which is -1 when there is no hero target. Clear and
 * Dispose dispose every magic.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.Util;

namespace JALVEDOR.ZenriTia.Magic
{
    public class BattleMagicManager : IDisposable
    {
        public delegate void MagicDeployedCallback(int pMagicId, int pLevel, int pTargetId);
        public event MagicDeployedCallback MagicDeployed;

        private const int AVAILABLE_MAGIC_MAX = 6;
        private const int INVALID_TARGET_ID = -1;

        /// <summary>
        /// Initial capacity only; AddUsableMagic keeps adding past six. Lookups scan in list order,
        /// so with a repeated ID only the first entry is ever reached.
        /// </summary>
        private List<BattleMagic> AvailableMagic = new List<BattleMagic>(AVAILABLE_MAGIC_MAX);
        private TargetingHelper TargetingHelper;
        private JalvedorBehaviourUpdateGroup magicUpdater;

        private BattleMagicFactory magicFactory;
        private BattleController battleController;

        public BattleMagicManager(BattleController pController)
        {
            battleController = pController;
            // One TargetingHelper, built from the controller's unit and building managers, is
            // shared by every magic this manager creates.
            TargetingHelper = new TargetingHelper(pController.MobileUnitManager, pController.BuildingManager, true);
            magicUpdater = new JalvedorBehaviourUpdateGroup();
            // Update drives this same updater, which the factory passes to every magic it builds.
            magicFactory = new BattleMagicFactory(magicUpdater);
        }

        public void Clear()
        {
            // Each magic is disposed before the list is emptied, which releases its graphics.
            for (int i = 0, n = AvailableMagic.Count; i < n; ++i)
            {
                AvailableMagic[i].Dispose();
            }

            AvailableMagic.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        public void PreloadAll()
        {
            for (int i = 0, n = AvailableMagic.Count; i < n; ++i)
            {
                AvailableMagic[i].Preload();
            }
        }

        public void AddUsableMagic(int pMagicId, int pLevel)
        {
            // The recorder is called before the data lookup, so the request is recorded even if
            // the factory creates no magic.
            battleController.BattleRecorder.RecordPreloadedBackup(pMagicId, pLevel);
			
			MagicData magicData = GameData.Instance.MagicData.GetMagicData(pMagicId);
            MagicDataItem magicDataItem = magicData.GetItemByLevel(pLevel);

            AddUsableMagic((MagicID)pMagicId, magicDataItem);
        }

        public void AddUsableMagic(MagicID pWhichMagic, MagicDataItem pStats)
        {
            BattleMagic magic = magicFactory.Create(pWhichMagic, pStats, TargetingHelper);
            if (magic != null)
            {
                AvailableMagic.Add(magic);
            }
        }

        public void Update(ITime pTime)
        {
            magicUpdater.Update(pTime);
        }

        /// <summary>
        /// Returns the CheckMagic result of the first magic with this ID, or false if none was
        /// added.
        /// </summary>
        public bool CheckMagicCondition(int pMagicId, int pLevel, Point2D pGridPoint)
        {
            MagicID targetMagicID = (MagicID)pMagicId;
            for (int i = 0, n = AvailableMagic.Count; i < n; ++i)
            {
                MagicID currentMagicID = AvailableMagic[i].MagicID;
                if (currentMagicID == targetMagicID)
                {
                    return AvailableMagic[i].CheckMagic(pGridPoint);
                }
            }

            return false;
        }

        public bool CheckMagicCondition(int pMagicId, int pLevel, BattleHeroMobileUnit pTarget)
        {
            MagicID targetMagicID = (MagicID)pMagicId;
            for (int i = 0, n = AvailableMagic.Count; i < n; ++i)
            {
                MagicID currentMagicID = AvailableMagic[i].MagicID;
                if (currentMagicID == targetMagicID)
                {
                    return AvailableMagic[i].CheckMagic(pTarget);
                }
            }

            return false;
        }
        
        public void DeployMagic(int pMagicId, int pLevel, Point2D pGridPoint)
        {
            // Recording happens before the lookup, so a deploy is recorded even when no matching
            // magic exists.
            battleController.BattleRecorder.RecordDeployedAttackingBackupTargetingGround(pMagicId, pLevel, pGridPoint);
            BattleMagic magic = FindBattleMagic(pMagicId);
            if (magic != null)
            {
                magic.PreStartMagic(pGridPoint);

                // Only EmtMagic reports a target. Its hero is read after PreStartMagic has run,
                // and every other magic reports -1.
                int targetId = INVALID_TARGET_ID;
                EmtMagic emtMagic = magic as EmtMagic;
                if (emtMagic != null)
                {
                    targetId = emtMagic.TargetHero.HeroServerIndexId;
                }

                OnMagicDeployed(pMagicId, pLevel, targetId);
            }
        }

        public void DeployMagic(int pMagicId, int pLevel, BattleHeroMobileUnit pTarget)
        {
            // The hero is recorded by type and as an attacker when it is not a defender; the
            // overload below takes these same two values.
            battleController.BattleRecorder.RecordDeployedAttackingBackupTargetingHero(pMagicId, pLevel, pTarget.HeroTypeId, !pTarget.IsDefender);
            BattleMagic magic = FindBattleMagic(pMagicId);
            if (magic != null)
            {
                magic.PreStartMagic(pTarget);
                OnMagicDeployed(pMagicId, pLevel, pTarget.HeroServerIndexId);
            }
        }

        /// <summary>
        /// Rebuilds the hero from a type index and a side, picking the attacker or defender
        /// container. It forwards to the hero overload, which records and deploys. If no hero of
        /// that type is found, nothing happens.
        /// </summary>
        public void DeployMagic(int pMagicId, int pLevel, int pHeroTypeIndex, bool isTargetHeroAttacker)
        {
            BattleMobileUnitManager mobileUnitManager = battleController.MobileUnitManager;
            BattleHeroContainer heroContainer = isTargetHeroAttacker ?
                mobileUnitManager.GetAttackerHeroes() : mobileUnitManager.GetDefenderHeroes();
            BattleHeroMobileUnit targetHero = heroContainer.GetHeroByType(pHeroTypeIndex);
            if (targetHero != null)
            {
                DeployMagic(pMagicId, pLevel, targetHero);
            }
        }
        
        /// <summary>
        /// Linear search that returns the first magic with the ID, or null.
        /// </summary>
        private BattleMagic FindBattleMagic(int pMagicId)
        {
            MagicID targetMagicID = (MagicID)pMagicId;

            BattleMagic matchingMagic = null;
            for (int i = 0, n = AvailableMagic.Count; i < n; ++i)
            {
                MagicID currentMagicID = AvailableMagic[i].MagicID;
                if (currentMagicID == targetMagicID)
                {
                    matchingMagic = AvailableMagic[i];
                    break;
                }
            }

            return matchingMagic;
        }

        private void OnMagicDeployed(int pMagicId, int pLevel, int pTargetId)
        {
            if (MagicDeployed != null)
            {
                MagicDeployed(pMagicId, pLevel, pTargetId);
            }
        }
    }
}
