/*
 * Declares the immutable records a replay is built from: the defending base, what the attacker
 * brought, and each action taken during the battle. Every value is set by the constructor and can
 * only be read afterwards. Records of actions carry a Frame, while records of the starting setup,
 * such as defenders and preloaded troops, carry none. Fight club records give a Lane and Depth
 * where the other deployment records give a Point2D.
 */
using JALVEDOR.ZenriTia.FightClub;

namespace JALVEDOR.ZenriTia.Replay
{
	// The single records a replay is made of. Deployment records carry the frame they happened
	// on: the number of frames the battle clock had recorded at that moment, so playback applies
	// them just before updating that frame.

	/// <summary>
	/// A building of the defending base.
	/// </summary>
	public class ReplayBuildingData
	{
		/// <summary>
		/// The position is two ushort coordinates, each 0 to 65535, unlike the Point2D used by the
		/// deployment records.
		/// </summary>
		public ReplayBuildingData(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY)
		{
			BuildingId = pBuildingId;
			Level = pLevel;
			IndexId = pIndexId;
			Storage = pStorage;
			PosX = pPosX;
			PosY = pPosY;
		}

		public int BuildingId { get; private set; }
		public int Level { get; private set; }
		public int IndexId { get; private set; }
		public int Storage { get; private set; }
		public ushort PosX { get; private set; }
		public ushort PosY { get; private set; }
	}

	/// <summary>
	/// The garrison modifiers of one defending tower.
	/// </summary>
	public class ReplayGarrisonData
	{
		/// <summary>
		/// Each record covers one tower, named by its server id, and holds three separate int
		/// modifiers with no range enforced here.
		/// </summary>
		public ReplayGarrisonData(int pTowerServerId, int pGreenModifier, int pBlueModifier, int pPurpleModifier)
		{
			TowerServerId = pTowerServerId;
			GreenModifier = pGreenModifier;
			BlueModifier = pBlueModifier;
			PurpleModifier = pPurpleModifier;
		}

		public int TowerServerId { get; private set; }
		public int GreenModifier { get; private set; }
		public int BlueModifier { get; private set; }
		public int PurpleModifier { get; private set; }
	}

	public class ReplayDefendingSoldierData
	{
		/// <summary>
		/// This record carries no Frame, since defending soldiers are part of the starting setup
		/// rather than a timed action.
		/// </summary>
		public ReplayDefendingSoldierData(int pSoldierId, int pArmyCampId, int pLevel)
		{
			SoldierId = pSoldierId;
			ArmyCampId = pArmyCampId;
			Level = pLevel;
		}

		public int SoldierId { get; private set; }
		public int ArmyCampId { get; private set; }
		public int Level { get; private set; }
	}

	public class ReplayDefendingHeroData
	{
		/// <summary>
		/// Unlike ReplayDeployedAttackingHeroData, this record keeps a ServerIndexId, and it holds
		/// HeroBaseIndexId as a separate value.
		/// </summary>
		public ReplayDefendingHeroData(int pHeroBaseIndexId, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId)
		{
			HeroBaseIndexId = pHeroBaseIndexId;
			HeroId = pHeroId;
			ServerIndexId = pServerIndexId;
			Level = pLevel;
			SkillLevel = pSkillLevel;
			TalentId = pTalentId;
		}

		public int HeroBaseIndexId { get; private set; }
		public int HeroId { get; private set; }
		public int ServerIndexId { get; private set; }
		public int Level { get; private set; }
		public int SkillLevel { get; private set; }
		public int TalentId { get; private set; }
	}

	public class ReplayPreloadedAttackingSoldierData
	{
		/// <summary>
		/// Count is stored as given; nothing here checks that it is positive.
		/// </summary>
		public ReplayPreloadedAttackingSoldierData(int pSoldierId, int pLevel, int pCount)
		{
			SoldierId = pSoldierId;
			Level = pLevel;
			Count = pCount;
		}

		public int SoldierId { get; private set; }
		public int Level { get; private set; }
		public int Count { get; private set; }
	}

	public class ReplayPreloadedAttackingHeroData
	{
		/// <summary>
		/// Has the same shape as the preloaded soldier record, with HeroId in place of SoldierId.
		/// </summary>
		public ReplayPreloadedAttackingHeroData(int pHeroId, int pLevel, int pCount)
		{
			HeroId = pHeroId;
			Level = pLevel;
			Count = pCount;
		}

		public int HeroId { get; private set; }
		public int Level { get; private set; }
		public int Count { get; private set; }
	}

	public class ReplayPreloadedBackupData
	{
		/// <summary>
		/// A preloaded backup carries only MagicId and Level, while its targets appear in the
		/// deployed backup records.
		/// </summary>
		public ReplayPreloadedBackupData(int pMagicId, int pLevel)
		{
			MagicId = pMagicId;
			Level = pLevel;
		}

		public int MagicId { get; private set; }
		public int Level { get; private set; }
	}

	public class ReplayDeployedAttackingSoldierData
	{
		/// <summary>
		/// There is no Count here, unlike the preloaded soldier record.
		/// </summary>
		public ReplayDeployedAttackingSoldierData(int pFrame, Point2D pPosition, int pSoldierId, int pLevel)
		{
			Frame = pFrame;
			Position = pPosition;
			SoldierId = pSoldierId;
			Level = pLevel;
		}

		public int Frame { get; private set; }
		public Point2D Position { get; private set; }
		public int SoldierId { get; private set; }
		public int Level { get; private set; }
	}

	/// <summary>
	/// The server index id is not kept: a replayed hero is spawned with -1.
	/// </summary>
	public class ReplayDeployedAttackingHeroData
	{
		/// <summary>
		/// Carries SkillLevel and TalentId as well as Level, the same values the defending hero
		/// record holds.
		/// </summary>
		public ReplayDeployedAttackingHeroData(int pFrame, Point2D pPosition, int pHeroId, int pLevel, int pSkillLevel, int pTalentId)
		{
			Frame = pFrame;
			Position = pPosition;
			HeroId = pHeroId;
			Level = pLevel;
			SkillLevel = pSkillLevel;
			TalentId = pTalentId;
		}

		public int Frame { get; private set; }
		public Point2D Position { get; private set; }
		public int HeroId { get; private set; }
		public int Level { get; private set; }
		public int SkillLevel { get; private set; }
		public int TalentId { get; private set; }
	}

	public class ReplayDeployedBackupTargetingGroundData
	{
		/// <summary>
		/// Targets a Point2D position, whereas the hero-targeted variant names a hero instead.
		/// </summary>
		public ReplayDeployedBackupTargetingGroundData(int pFrame, int pMagicId, int pLevel, Point2D pPosition)
		{
			Frame = pFrame;
			MagicId = pMagicId;
			Level = pLevel;
			Position = pPosition;
		}

		public int Frame { get; private set; }
		public int MagicId { get; private set; }
		public int Level { get; private set; }
		public Point2D Position { get; private set; }
	}

	/// <summary>
	/// TargetHeroType is the hero type of the target; IsTargetHeroAttacker tells its side.
	/// </summary>
	public class ReplayDeployedBackupTargetingHeroData
	{
		/// <summary>
		/// The target is given only by TargetHeroType and IsTargetHeroAttacker, with no unit id or
		/// position.
		/// </summary>
		public ReplayDeployedBackupTargetingHeroData(int pFrame, int pMagicId, int pLevel, int pTargetHeroType, bool pIsTargetHeroAttacker)
		{
			Frame = pFrame;
			MagicId = pMagicId;
			Level = pLevel;
			TargetHeroType = pTargetHeroType;
			IsTargetHeroAttacker = pIsTargetHeroAttacker;
		}

		public int Frame { get; private set; }
		public int MagicId { get; private set; }
		public int Level { get; private set; }
		public int TargetHeroType { get; private set; }
		public bool IsTargetHeroAttacker { get; private set; }
	}

	public class ReplayFightClubDeployedAttackingHeroData
	{
		/// <summary>
		/// Lane and Depth stand where the other deployment records hold a Point2D, and
		/// ServerIndexId is kept, unlike ReplayDeployedAttackingHeroData.
		/// </summary>
		public ReplayFightClubDeployedAttackingHeroData(int pFrame, FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, int pServerIndexId, int pHeroId, int pLevel, int pSkillLevel, int pTalentId)
		{
			Frame = pFrame;
			Lane = pLane;
			Depth = pDepth;
			ServerIndexId = pServerIndexId;
			HeroId = pHeroId;
			Level = pLevel;
			SkillLevel = pSkillLevel;
			TalentId = pTalentId;
		}

		public int Frame { get; private set; }
		public FightClubConsts.DeploymentPosition Lane { get; private set; }
		public FightClubConsts.SubPosition Depth { get; private set; }
		public int ServerIndexId { get; private set; }
		public int HeroId { get; private set; }
		public int Level { get; private set; }
		public int SkillLevel { get; private set; }
		public int TalentId { get; private set; }
	}

	public class ReplayFightClubDefendingHeroData
	{
		/// <summary>
		/// Has no Frame, like the other defending records, and no ServerIndexId.
		/// </summary>
		public ReplayFightClubDefendingHeroData(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, int pHeroId, int pLevel, int pSkillLevel, int pTalentId)
		{
			Lane = pLane;
			Depth = pDepth;
			HeroId = pHeroId;
			Level = pLevel;
			SkillLevel = pSkillLevel;
			TalentId = pTalentId;
		}

		public FightClubConsts.DeploymentPosition Lane { get; private set; }
		public FightClubConsts.SubPosition Depth { get; private set; }
		public int HeroId { get; private set; }
		public int Level { get; private set; }
		public int SkillLevel { get; private set; }
		public int TalentId { get; private set; }
	}

	/// <summary>
	/// The player took back every hero deployed so far.
	/// </summary>
	public class ReplayFightClubClearDeployedAttackingHeroesData
	{
		/// <summary>
		/// Holds only the frame and does not list which heroes were taken back.
		/// </summary>
		public ReplayFightClubClearDeployedAttackingHeroesData(int pFrame)
		{
			Frame = pFrame;
		}

		public int Frame { get; private set; }
	}

	/// <summary>
	/// Deployment ended and the fight started.
	/// </summary>
	public class ReplayFightClubHeroDeploymentFinishedData
	{
		/// <summary>
		/// Like the clear record, it carries nothing but Frame.
		/// </summary>
		public ReplayFightClubHeroDeploymentFinishedData(int pFrame)
		{
			Frame = pFrame;
		}

		public int Frame { get; private set; }
	}
}
