/*
 * Builds a battle magic from its ID. The constructor registers one lambda per MagicID, and each
 * lambda calls that magic's constructor with the stats, the targeting helper and the updater given
 * to the factory. Create looks the ID up and runs the matching lambda. It returns null for IDs
 * without an entry, so callers must check the result.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
    public class BattleMagicFactory
    {
        /// <summary>
        /// Keyed by the int value of MagicID; Dictionary.Add throws on a repeated key, so each ID
        /// can be registered only once.
        /// </summary>
        private Dictionary<int, Func<MagicDataItem, TargetingHelper, BattleMagic>> Instantiators;
        private JalvedorBehaviourUpdateGroup magicUpdater;

        public BattleMagicFactory(JalvedorBehaviourUpdateGroup pUpdater)
        {
            magicUpdater = pUpdater;
            Instantiators = new Dictionary<int, Func<MagicDataItem, TargetingHelper, BattleMagic>>();

            // Each lambda reads the magicUpdater field when it runs, so every magic built here
            // receives the updater given to this factory.
            Instantiators.Add((int)MagicID.DRIVE_BY      , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new DriveByMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.NURSE_PATCH   , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new NursePatchMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.STEROID_RAGE  , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new SteroidRageMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.RIOT_STORM    , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new RiotStormMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.BULLET_PROOF  , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new BulletProofMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.HELI_ASSAULT  , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new AirAssaultMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.TANK_ASSAULT   , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new TankAssaultMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.ADRENALINE    , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new AdrenalineMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.EMT           , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new EmtMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.ANGEL_MIST    , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new AngelMistMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.GANG_RICHES   , (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new RichesGangMagic(magicDataItem, targetingHelper, magicUpdater));
            Instantiators.Add((int)MagicID.GANG_PROTECTION, (MagicDataItem magicDataItem, TargetingHelper targetingHelper) => new ProtectionGangMagic(magicDataItem, targetingHelper, magicUpdater));
        }

        /// <summary>
        /// Each call builds a new instance; an ID with no registered lambda yields null, which
        /// AddUsableMagic skips.
        /// </summary>
        public BattleMagic Create(MagicID pWhich, MagicDataItem pMagicStats, TargetingHelper pTargetingHelper)
        {
            Func<MagicDataItem, TargetingHelper, BattleMagic> l;
            
            if (Instantiators.TryGetValue((int)pWhich, out l))
            {
                return l(pMagicStats, pTargetingHelper);
            }

            return null;
        }
    }
}
