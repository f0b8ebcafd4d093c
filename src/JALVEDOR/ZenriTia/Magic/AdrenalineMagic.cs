/*
 * A battle spell aimed at enemy heroes. CheckMagic blocks casting and shows an error message when
 * there is no living enemy hero. StartMagic finds the living enemy hero closest to the cast point
 * and applies ReceiveZombieSpell for AoeDuration. Both methods reuse one target buffer and clear
 * it before each query.
 */
using System;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.Util;
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.Magic
{
	public class AdrenalineMagic : BattleMagic
	{
		static readonly MagicID ID = MagicID.ADRENALINE;

		public AdrenalineMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JalvedorBehaviourUpdateGroup pUpdater)
		: base(ID, stats, pTargetingHelper)
		{
			Graphics = new BattleMagicGraphic(ID);
			targetList = AllocateTargetingBuffer();
		}

		public override bool CheckMagic(Point2D pGridPoint)
		{
			targetList.Clear();
			TargetingHelper.GetAvailableTargets(targetList, 
			                                    TargetPhysicalTypeFlags.Heroes, 
			                                    TargetFactionFlags.ENEMIES, 
			                                    EntityLivingStateFlags.ALIVE);
            if (targetList.Count <= 0)
			{
				// Clears earlier on-screen messages so only this error shows.
				OverScreenText.Clear();
				OverScreenText.Push(TextHelper.GetText(34185), OverScreenText.Intention.Error);
				return false;
			}
			return true;
		}

		public override void StartMagic(Point2D pPosition)
		{
			base.StartMagic(pPosition);
			targetList.Clear();
			TargetingHelper.GetAvailableTargetsClosestFirst(
				targetList, 
				TargetPhysicalTypeFlags.Heroes, 
				TargetFactionFlags.ENEMIES, 
				EntityLivingStateFlags.ALIVE,
			    pPosition);
			// Only the first, closest, target is affected, even when more are found.
			if (targetList.Count > 0)
			{
				(targetList[0] as AbstractBattleMobileUnit).ReceiveZombieSpell(AoeDuration);
			}
		}

		private AStarList<IAttackableEntity> targetList;
	}
}
