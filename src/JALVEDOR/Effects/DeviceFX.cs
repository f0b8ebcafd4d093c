/*
 * Enumerations naming where a shake effect applies, the world or a popup, and which game events
 * can trigger it; the file has no behavior of its own.
 */
using JALVEDOR.Animation;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.Effects
{
	public enum ShakeTarget
	{
		World,
		Popup
	}

	/// <summary>
	/// Events that trigger a shaken camera effect
	/// </summary>
	public enum ShakeTrigger
	{
		BuildingDestroyed,
		BuildingDeselected,

		BattleResultScreen,

		BossConsumedNoSkillLevelUp,
		BossConsumedSkillLevelUp,

		BossDeployedInBattle,
		BossDeath,

		LegendaryBossClaimed,

		AchievementClaimed,

		ReputationRewardClaimed,
	}
}
