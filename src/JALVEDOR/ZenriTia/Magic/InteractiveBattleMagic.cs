/*
 * Base for ticking magics whose centre follows the graphics. On each update it copies the
 * graphics' current world position into WorldPosition and GridPosition before the ticking base
 * runs.
 */
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
    public abstract class InteractiveBattleMagic : TickingBattleMagic
    {
        protected InteractiveBattleMagic(MagicID pMagicID, MagicDataItem pMagicStats, TargetingHelper pTargetingHelper, JalvedorBehaviourUpdateGroup pUpdater)
            : base(pMagicID, pMagicStats, pTargetingHelper, pUpdater)
        {
        }

        public virtual void UpdatePosition(Vector3 pNewPosition)
        {
            WorldPosition = pNewPosition;
            GridPosition = GridUtil.WorldPointToTileCoord(pNewPosition, TargetingHelper.Grid, false, Vector3.zero);
        }

        public override void UpdateMonoBehaviour(ITime pTime)
        {
            // The position is pulled before the base update, so range checks during this update
            // use the effect's current tile.
            UpdatePosition(Graphics.GetCurrentPosition());
            base.UpdateMonoBehaviour(pTime);
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
