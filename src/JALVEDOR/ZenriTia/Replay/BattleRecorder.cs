/*
 * Receives battle events through the recorder overrides and stores them in one of two replay
 * records, chosen once in the constructor. The constructor sets exactly one of ReplayData or
 * FightClubReplayData and points recordedData at that same object. Time, start time and
 * synchronization checks therefore reach whichever record exists. Every other event first checks
 * which property is non-null. Frame stamps read the shared TimeData.FrameCount at the moment of
 * the call, so within one update the order of RecordTime and an event call decides which frame
 * that event gets.
 */
using JALVEDOR.ZenriTia.FightClub;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// The recorder that keeps a battle for replay. A PvP or mission battle fills ReplayData, a
	/// fight club battle fills FightClubReplayData; events that the other kind has no place for
	/// are dropped. Every event is stamped with the number of frames recorded so far, which is the
	/// frame playback applies it before.
	/// </summary>
	public class BattleRecorder : AbstractFightClubBattleRecorder
	{
		/// <summary>
		/// This is the same object as whichever public record is set, typed as the shared base. It
		/// lets the time and synchronization calls work for both kinds without a null check.
		/// </summary>
		private readonly ReplayData recordedData;

		/// <summary>
		/// With no argument, the recorder keeps a PvP record.
		/// </summary>
		public BattleRecorder() : this(ReplayConstants.BattleType.PvP)
		{
		}

		public BattleRecorder(ReplayConstants.BattleType pBattleType)
		{
			// Only FightClub selects the fight club record. Every other battle type, missions
			// included, gets a PlayerBaseReplayData.
			if (pBattleType == ReplayConstants.BattleType.FightClub)
			{
				FightClubReplayData = new FightClubReplayData();
				recordedData = FightClubReplayData;
			}
			else
			{
				ReplayData = new PlayerBaseReplayData();
				recordedData = ReplayData;
			}
		}

		/// <summary>
		/// The record of a PvP or mission battle; null for a fight club recorder.
		/// </summary>
		public PlayerBaseReplayData ReplayData { get; private set; }

		/// <summary>
		/// The record of a fight club battle; null otherwise.
		/// </summary>
		public FightClubReplayData FightClubReplayData { get; private set; }

		/// <summary>
		/// Read fresh on each call, not cached, so a stamp always reflects the frames added so far.
		/// </summary>
		private int CurrentFrame
		{
			get { return recordedData.TimeData.FrameCount; }
		}

		public override void RecordTime(ITime pTime)
		{
			recordedData.TimeData.AddFrame(pTime);
		}

		public override void RecordStartTime(ITime pTime)
		{
			recordedData.TimeData.SetStartTime(pTime);
		}

		public override void RecordAcceleration(Vector3 pInput)
		{
			if (ReplayData != null)
			{
				// One entry per updated frame, so the list index is the frame.
				ReplayData.InputData.AccelerationList.Add(new SerializableVector3(pInput));
			}
		}

		public override void RecordGroundPressed(bool pIsDown, Vector3 pPosition)
		{
			if (ReplayData != null)
			{
				// Pressed and dragged events carry an explicit frame, unlike acceleration, whose
				// frame is its list position.
				ReplayData.InputData.GroundPressedDataList.Add(new ReplayInputData.GroundPressedData(CurrentFrame, pIsDown, new SerializableVector3(pPosition)));
			}
		}

		public override void RecordGroundDragged(Vector3 pPosition)
		{
			if (ReplayData != null)
			{
				ReplayData.InputData.GroundDraggedDataList.Add(new ReplayInputData.GroundDraggedData(CurrentFrame, new SerializableVector3(pPosition)));
			}
		}

		/// <summary>
		/// World and garrison entries carry no frame: they describe the base rather than an event
		/// in time.
		/// </summary>
		public override void RecordBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY)
		{
			if (ReplayData != null)
			{
				ReplayData.WorldData.BuildingData.Add(new ReplayBuildingData(pBuildingId, pLevel, pIndexId, pStorage, pPosX, pPosY));
			}
		}

		public override void RecordGarrisonData(int pTowerServerId, int pGreenModifier, int pBlueModifier, int pPurpleModifier)
		{
			if (ReplayData != null)
			{
				ReplayData.WorldData.GarrisonData.Add(new ReplayGarrisonData(pTowerServerId, pGreenModifier, pBlueModifier, pPurpleModifier));
			}
		}

		public override void RecordDefendingSoldier(int pSoldierId, int pArmyCampId, int pLevel)
		{
			if (ReplayData != null)
			{
				ReplayData.WorldData.SoldierData.Add(new ReplayDefendingSoldierData(pSoldierId, pArmyCampId, pLevel));
			}
		}

		public override void RecordDefendingHero(int pHeroBaseBuildingIndexId, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId)
		{
			if (ReplayData != null)
			{
				ReplayData.WorldData.HeroData.Add(new ReplayDefendingHeroData(pHeroBaseBuildingIndexId, pHeroId, pServerIndexId, pLevel, pSkillLevel, pTalentId));
			}
		}

		public override void RecordDeployedAttackingSoldier(Point2D pPosition, int pSoldierId, int pLevel)
		{
			if (ReplayData != null)
			{
				// Deployments are stamped so playback can place each unit at the frame it was
				// recorded.
				ReplayData.AttackingArmyData.DeployedSoldiers.Add(new ReplayDeployedAttackingSoldierData(CurrentFrame, pPosition, pSoldierId, pLevel));
			}
		}

		public override void RecordDeployedAttackingHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId)
		{
			if (ReplayData != null)
			{
				ReplayData.AttackingArmyData.DeployedHeros.Add(new ReplayDeployedAttackingHeroData(CurrentFrame, pPosition, pHeroId, pLevel, pSkillLevel, pTalentId));
			}
		}

		public override void RecordDeployedAttackingBackupTargetingGround(int pMagicId, int pLevel, Point2D pGridPoint)
		{
			if (ReplayData != null)
			{
				ReplayData.AttackingArmyData.DeployedBackupsTargetingGround.Add(new ReplayDeployedBackupTargetingGroundData(CurrentFrame, pMagicId, pLevel, pGridPoint));
			}
		}

		public override void RecordDeployedAttackingBackupTargetingHero(int pMagicId, int pLevel, int pTargetHeroIndex, bool pIsTargetHeroAttacker)
		{
			if (ReplayData != null)
			{
				ReplayData.AttackingArmyData.DeployedBackupsTargetingHero.Add(new ReplayDeployedBackupTargetingHeroData(CurrentFrame, pMagicId, pLevel, pTargetHeroIndex, pIsTargetHeroAttacker));
			}
		}

		public override void RecordPreloadedAttackingSoldier(int pSoldierId, int pSoldierLevel, int pCount)
		{
			if (ReplayData != null)
			{
				ReplayData.AttackingArmyData.PreloadedSoldiers.Add(new ReplayPreloadedAttackingSoldierData(pSoldierId, pSoldierLevel, pCount));
			}
		}

		public override void RecordPreloadedAttackingHero(int pHeroId, int pHeroLevel, int pCount)
		{
			// This is the one event both kinds keep. The entry is built once, then added either to
			// a base record's attacking army or to the fight club data.
			ReplayPreloadedAttackingHeroData preloaded = new ReplayPreloadedAttackingHeroData(pHeroId, pHeroLevel, pCount);
			if (ReplayData != null)
			{
				ReplayData.AttackingArmyData.PreloadedHeros.Add(preloaded);
			}
			else
			{
				// Reached only when ReplayData is null, in which case the constructor has set
				// FightClubReplayData, so this is not a null dereference.
				FightClubReplayData.FightClubData.PreloadedHeros.Add(preloaded);
			}
		}

		public override void RecordPreloadedBackup(int pMagicId, int pLevel)
		{
			if (ReplayData != null)
			{
				ReplayData.AttackingArmyData.PreloadedBackups.Add(new ReplayPreloadedBackupData(pMagicId, pLevel));
			}
		}

		public override void RecordSynchronizationCheck(string pCheckId, params object[] pDataList)
		{
			// Goes to either kind of record through recordedData.
			recordedData.SynchronizationData.AddCheck(pCheckId, pDataList);
		}

		public override void RecordFightClubPower(FightClubConsts.Team pTeam, uint pPower)
		{
			// Power is stored per team, so a second call for the same team overwrites the first.
			if (FightClubReplayData != null)
			{
				FightClubReplayData.FightClubData.SetFightClubPower(pTeam, pPower);
			}
		}

		public override void RecordFightClubAttackingHero(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, int pServerIndexId, int pHeroId, int pLevel, int pSkillLevel, int pTalentId)
		{
			if (FightClubReplayData != null)
			{
				// Attacking heroes keep the frame of their placement, along with lane and depth.
				FightClubReplayData.FightClubData.FightClubDeployedHeroes.Add(new ReplayFightClubDeployedAttackingHeroData(CurrentFrame, pLane, pDepth, pServerIndexId, pHeroId, pLevel, pSkillLevel, pTalentId));
			}
		}

		public override void RecordFightClubDefendingHero(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, int pHeroId, int pLevel, int pSkillLevel, int pTalentId)
		{
			if (FightClubReplayData != null)
			{
				// Defending heroes carry no frame, unlike the attacking heroes above.
				FightClubReplayData.FightClubData.FightClubDefendingHeroData.Add(new ReplayFightClubDefendingHeroData(pLane, pDepth, pHeroId, pLevel, pSkillLevel, pTalentId));
			}
		}

		public override void RecordFightClubClearDeployedAttackingHeroes()
		{
			if (FightClubReplayData != null)
			{
				// Only the frame is kept. The entry marks when the attacker's deployed heroes were
				// cleared.
				FightClubReplayData.FightClubData.FightClubClearDeployedAttackingHeroes.Add(new ReplayFightClubClearDeployedAttackingHeroesData(CurrentFrame));
			}
		}

		public override void RecordFightClubStartFight()
		{
			if (FightClubReplayData != null)
			{
				// Adds the current frame to FightClubHeroDeploymentFinished, marking when
				// deployment ended and the fight began.
				FightClubReplayData.FightClubData.FightClubHeroDeploymentFinished.Add(new ReplayFightClubHeroDeploymentFinishedData(CurrentFrame));
			}
		}
	}
}
