/*
 * Adds no behaviour of its own beyond choosing its MagicID and creating the matching
 * BattleMagicGraphic; targeting, checks and starting are inherited from BattleMagic.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.Magic
{
    public class RichesGangMagic : BattleMagic
    {
        private static readonly MagicID ID = MagicID.GANG_RICHES;

        public RichesGangMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JALVEDOR.Util.JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper)
        {
            Graphics = new BattleMagicGraphic(ID);
        }
    }
}
