/*
 * Talent processor with no hero unit. It simply reports the talent data it was given, or null when
 * built with the parameterless constructor.
 */
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class GenericTalentProcessor : AbstractBattleTalentProcessor
    {
        private HeroTalentData talentData;

        /// <summary>
        /// Passes null to the base, so this processor is never bound to a hero unit.
        /// </summary>
        public GenericTalentProcessor(HeroTalentData pTalentData) : base(null)
        {
            talentData = pTalentData;
        }

        public GenericTalentProcessor() : base(null)
        {
            this.talentData = null;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }
    }
}
