/*
 * Holds what a battle against a base records and turns it to and from bytes. ReplayWorldData,
 * ReplayAttackingArmyData, ReplayInputData and ReplayUserData each hold one part.
 * PlayerBaseReplayData makes one of each in its constructor and adds optional battle results.
 * WriteContent and ReadContent walk the parts in one fixed order: world lists, army lists, input,
 * the two user ids, then results. Each field must be read back with the same type and position it
 * was written with, or every later field is misread.
 */
using System.Collections.Generic;
using System.IO;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// The defending base as it stood when the battle began.
	/// </summary>
	public class ReplayWorldData
	{
		/// <summary>
		/// Every list is created here and has only a private setter, so callers add to the lists
		/// but never replace them.
		/// </summary>
		public ReplayWorldData()
		{
			BuildingData = new List<ReplayBuildingData>();
			GarrisonData = new List<ReplayGarrisonData>();
			SoldierData = new List<ReplayDefendingSoldierData>();
			HeroData = new List<ReplayDefendingHeroData>();
		}

		public List<ReplayBuildingData> BuildingData { get; private set; }
		public List<ReplayGarrisonData> GarrisonData { get; private set; }
		public List<ReplayDefendingSoldierData> SoldierData { get; private set; }
		public List<ReplayDefendingHeroData> HeroData { get; private set; }
	}

	/// <summary>
	/// What the attacker brought (preloaded) and what it deployed when.
	/// </summary>
	public class ReplayAttackingArmyData
	{
		/// <summary>
		/// Preloaded lists describe what the attacker brought. Deployed lists add a frame and
		/// describe what it placed and when.
		/// </summary>
		public ReplayAttackingArmyData()
		{
			PreloadedSoldiers = new List<ReplayPreloadedAttackingSoldierData>();
			PreloadedHeros = new List<ReplayPreloadedAttackingHeroData>();
			PreloadedBackups = new List<ReplayPreloadedBackupData>();
			DeployedSoldiers = new List<ReplayDeployedAttackingSoldierData>();
			DeployedHeros = new List<ReplayDeployedAttackingHeroData>();
			DeployedBackupsTargetingGround = new List<ReplayDeployedBackupTargetingGroundData>();
			DeployedBackupsTargetingHero = new List<ReplayDeployedBackupTargetingHeroData>();
		}

		public List<ReplayPreloadedAttackingSoldierData> PreloadedSoldiers { get; private set; }
		public List<ReplayPreloadedAttackingHeroData> PreloadedHeros { get; private set; }
		public List<ReplayPreloadedBackupData> PreloadedBackups { get; private set; }
		public List<ReplayDeployedAttackingSoldierData> DeployedSoldiers { get; private set; }
		public List<ReplayDeployedAttackingHeroData> DeployedHeros { get; private set; }
		public List<ReplayDeployedBackupTargetingGroundData> DeployedBackupsTargetingGround { get; private set; }
		public List<ReplayDeployedBackupTargetingHeroData> DeployedBackupsTargetingHero { get; private set; }
	}

	/// <summary>
	/// Who attacked whom.
	/// </summary>
	public class ReplayUserData
	{
		public long AttackerUserId { get; private set; }
		public long DefenderUserId { get; private set; }

		/// <summary>
		/// The only way to set the ids; both are always set together.
		/// </summary>
		public void SetData(long pAttackerUserId, long pDefenderUserId)
		{
			AttackerUserId = pAttackerUserId;
			DefenderUserId = pDefenderUserId;
		}
	}

	/// <summary>
	/// Replay of a battle against a base (PvP or mission).
	/// </summary>
	public class PlayerBaseReplayData : ReplayData
	{
		/// <summary>
		/// All four parts exist from construction, so the recorder and ReadContent add to them
		/// without null checks. Only BattleResults starts null.
		/// </summary>
		public PlayerBaseReplayData()
		{
			WorldData = new ReplayWorldData();
			AttackingArmyData = new ReplayAttackingArmyData();
			InputData = new ReplayInputData();
			UserData = new ReplayUserData();
		}

		public ReplayWorldData WorldData { get; private set; }
		public ReplayAttackingArmyData AttackingArmyData { get; private set; }
		public ReplayInputData InputData { get; private set; }
		public ReplayUserData UserData { get; private set; }

		/// <summary>
		/// Null until the battle's result is known.
		/// </summary>
		public BattleResultData BattleResults { get; private set; }

		/// <summary>
		/// Replaces any earlier result. Passing null makes WriteContent write only the absence
		/// flag.
		/// </summary>
		public void SetBattleResults(BattleResultData pBattleResults)
		{
			BattleResults = pBattleResults;
		}

		protected override Kind DataKind { get { return Kind.PlayerBase; } }

		protected override void WriteContent(BinaryWriter pWriter)
		{
			// PosX and PosY are read back with ReadUInt16, so they must stay 2-byte values.
			WriteList(pWriter, WorldData.BuildingData, (w, d) => { w.Write(d.BuildingId); w.Write(d.Level); w.Write(d.IndexId); w.Write(d.Storage); w.Write(d.PosX); w.Write(d.PosY); });
			WriteList(pWriter, WorldData.GarrisonData, (w, d) => { w.Write(d.TowerServerId); w.Write(d.GreenModifier); w.Write(d.BlueModifier); w.Write(d.PurpleModifier); });
			WriteList(pWriter, WorldData.SoldierData, (w, d) => { w.Write(d.SoldierId); w.Write(d.ArmyCampId); w.Write(d.Level); });
			WriteList(pWriter, WorldData.HeroData, (w, d) => { w.Write(d.HeroBaseIndexId); w.Write(d.HeroId); w.Write(d.ServerIndexId); w.Write(d.Level); w.Write(d.SkillLevel); w.Write(d.TalentId); });

			ReplayAttackingArmyData army = AttackingArmyData;
			WriteList(pWriter, army.PreloadedSoldiers, (w, d) => { w.Write(d.SoldierId); w.Write(d.Level); w.Write(d.Count); });
			WriteList(pWriter, army.PreloadedHeros, (w, d) => { w.Write(d.HeroId); w.Write(d.Level); w.Write(d.Count); });
			WriteList(pWriter, army.PreloadedBackups, (w, d) => { w.Write(d.MagicId); w.Write(d.Level); });
			// Deployed entries start with their frame, then the position through WritePoint.
			// ReadContent reads Frame first and ReadPoint second to match.
			WriteList(pWriter, army.DeployedSoldiers, (w, d) => { w.Write(d.Frame); WritePoint(w, d.Position); w.Write(d.SoldierId); w.Write(d.Level); });
			WriteList(pWriter, army.DeployedHeros, (w, d) => { w.Write(d.Frame); WritePoint(w, d.Position); w.Write(d.HeroId); w.Write(d.Level); w.Write(d.SkillLevel); w.Write(d.TalentId); });
			WriteList(pWriter, army.DeployedBackupsTargetingGround, (w, d) => { w.Write(d.Frame); w.Write(d.MagicId); w.Write(d.Level); WritePoint(w, d.Position); });
			// The entry ends with its bool attacker flag, which ReadContent reads back with
			// ReadBoolean.
			WriteList(pWriter, army.DeployedBackupsTargetingHero, (w, d) => { w.Write(d.Frame); w.Write(d.MagicId); w.Write(d.Level); w.Write(d.TargetHeroType); w.Write(d.IsTargetHeroAttacker); });

			// InputData writes its own bytes at this point, and InputData.Read must consume
			// exactly those bytes at the same point in ReadContent.
			InputData.Write(pWriter);
			pWriter.Write(UserData.AttackerUserId);
			pWriter.Write(UserData.DefenderUserId);
			WriteBattleResults(pWriter, BattleResults);
		}

		protected override void ReadContent(BinaryReader pReader)
		{
			ReadList(pReader, WorldData.BuildingData, r => new ReplayBuildingData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadUInt16(), r.ReadUInt16()));
			ReadList(pReader, WorldData.GarrisonData, r => new ReplayGarrisonData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, WorldData.SoldierData, r => new ReplayDefendingSoldierData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, WorldData.HeroData, r => new ReplayDefendingHeroData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));

			ReplayAttackingArmyData army = AttackingArmyData;
			ReadList(pReader, army.PreloadedSoldiers, r => new ReplayPreloadedAttackingSoldierData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, army.PreloadedHeros, r => new ReplayPreloadedAttackingHeroData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, army.PreloadedBackups, r => new ReplayPreloadedBackupData(r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, army.DeployedSoldiers, r => new ReplayDeployedAttackingSoldierData(r.ReadInt32(), ReadPoint(r), r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, army.DeployedHeros, r => new ReplayDeployedAttackingHeroData(r.ReadInt32(), ReadPoint(r), r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, army.DeployedBackupsTargetingGround, r => new ReplayDeployedBackupTargetingGroundData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), ReadPoint(r)));
			ReadList(pReader, army.DeployedBackupsTargetingHero, r => new ReplayDeployedBackupTargetingHeroData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadBoolean()));

			InputData.Read(pReader);
			// Attacker first, then defender, in the same order they were written.
			long attackerUserId = pReader.ReadInt64();
			UserData.SetData(attackerUserId, pReader.ReadInt64());
			// Results come last, after the input data and user ids, matching WriteContent.
			BattleResults = ReadBattleResults(pReader);
		}

		private static void WriteBattleResults(BinaryWriter pWriter, BattleResultData pResults)
		{
			// A leading flag marks presence; a null result writes only that one byte.
			pWriter.Write(pResults != null);
			if (pResults == null)
			{
				return;
			}
			pWriter.Write(pResults.StarsEarned);
			// Written as int and cast back to BattleResultData.Finishing on read.
			pWriter.Write((int)pResults.FinishFlag);
			pWriter.Write(pResults.DeadHeroCount);
			pWriter.Write(pResults.EarnedHeroExperience);
			pWriter.Write(pResults.EarnedShards);
			pWriter.Write(pResults.EarnedMoney);
			pWriter.Write(pResults.EarnedCrystal);
			pWriter.Write(pResults.EarnedHonorPoints);
			// Four maps in a fixed order: attacker soldiers, attacker heroes, defender soldiers,
			// defender heroes. ReadBattleResults reads them in the same order.
			WriteIntMap(pWriter, pResults.AttackerSoldierLost);
			WriteIntMap(pWriter, pResults.AttackerHeroLost);
			WriteIntMap(pWriter, pResults.DefenderSoldierLost);
			WriteIntMap(pWriter, pResults.DefenderHeroLost);
			// A second flag keeps a null magic list distinct from an empty one. Null writes false
			// and nothing more; an empty list writes true followed by the empty list.
			pWriter.Write(pResults.AttackerMagicLost != null);
			if (pResults.AttackerMagicLost != null)
			{
				WriteList(pWriter, pResults.AttackerMagicLost, (w, id) => w.Write(id));
			}
		}

		private static BattleResultData ReadBattleResults(BinaryReader pReader)
		{
			// Absent results read back as null, matching the flag WriteBattleResults writes first.
			if (!pReader.ReadBoolean())
			{
				return null;
			}
			BattleResultData results = new BattleResultData();
			results.StarsEarned = pReader.ReadInt32();
			results.FinishFlag = (BattleResultData.Finishing)pReader.ReadInt32();
			results.DeadHeroCount = pReader.ReadInt32();
			results.EarnedHeroExperience = pReader.ReadInt32();
			results.EarnedShards = pReader.ReadInt32();
			results.EarnedMoney = pReader.ReadInt32();
			results.EarnedCrystal = pReader.ReadInt32();
			results.EarnedHonorPoints = pReader.ReadInt32();
			results.AttackerSoldierLost = ReadIntMap(pReader);
			results.AttackerHeroLost = ReadIntMap(pReader);
			results.DefenderSoldierLost = ReadIntMap(pReader);
			results.DefenderHeroLost = ReadIntMap(pReader);
			// The list is created only when its flag is set, so a list that was null when written
			// stays null here.
			if (pReader.ReadBoolean())
			{
				results.AttackerMagicLost = new List<int>();
				ReadList(pReader, results.AttackerMagicLost, r => r.ReadInt32());
			}
			return results;
		}
	}
}
