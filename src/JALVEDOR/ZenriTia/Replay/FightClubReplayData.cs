/*
 * Holds what a fight club battle records and turns it to and from bytes. ReplayFightClubData keeps
 * both teams' power in an array indexed by team, plus the lists that BattleRecorder fills.
 * FightClubReplayData owns one ReplayFightClubData and the optional results, and overrides
 * WriteContent and ReadContent. Those two methods must agree field by field on order and type:
 * powers, then five lists, then a flag and, if it is set, the results.
 */
using System.Collections.Generic;
using System.IO;
using JALVEDOR.ZenriTia.FightClub;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// The recorded lanes of a fight club battle: both teams' power, the defenders' placement, the
	/// attacker's deployments and when the fight started.
	/// </summary>
	public class ReplayFightClubData
	{
		/// <summary>
		/// One slot per team, indexed by casting the Team value. A Team value at or beyond
		/// TEAM_COUNT throws IndexOutOfRangeException on get or set.
		/// </summary>
		private uint[] fightClubPower = new uint[FightClubConsts.TEAM_COUNT];

		public ReplayFightClubData()
		{
			FightClubDefendingHeroData = new List<ReplayFightClubDefendingHeroData>();
			FightClubDeployedHeroes = new List<ReplayFightClubDeployedAttackingHeroData>();
			FightClubClearDeployedAttackingHeroes = new List<ReplayFightClubClearDeployedAttackingHeroesData>();
			FightClubHeroDeploymentFinished = new List<ReplayFightClubHeroDeploymentFinishedData>();
			PreloadedHeros = new List<ReplayPreloadedAttackingHeroData>();
		}

		public List<ReplayFightClubDefendingHeroData> FightClubDefendingHeroData { get; private set; }
		public List<ReplayFightClubDeployedAttackingHeroData> FightClubDeployedHeroes { get; private set; }
		public List<ReplayFightClubClearDeployedAttackingHeroesData> FightClubClearDeployedAttackingHeroes { get; private set; }
		public List<ReplayFightClubHeroDeploymentFinishedData> FightClubHeroDeploymentFinished { get; private set; }
		public List<ReplayPreloadedAttackingHeroData> PreloadedHeros { get; private set; }

		public uint GetFightClubPower(FightClubConsts.Team pTeam)
		{
			return fightClubPower[(int)pTeam];
		}

		public void SetFightClubPower(FightClubConsts.Team pTeam, uint pPower)
		{
			fightClubPower[(int)pTeam] = pPower;
		}
	}

	/// <summary>
	/// Replay of a fight club battle.
	/// </summary>
	public class FightClubReplayData : ReplayData
	{
		/// <summary>
		/// FightClubData exists from construction, so the recorder and ReadContent use it without
		/// null checks.
		/// </summary>
		public FightClubReplayData()
		{
			FightClubData = new ReplayFightClubData();
		}

		public ReplayFightClubData FightClubData { get; private set; }

		/// <summary>
		/// Null until the battle's result is known.
		/// </summary>
		public FightClubResultsData FightClubResults { get; private set; }

		/// <summary>
		/// Replaces any earlier result. Passing null makes WriteContent write only the absence
		/// flag.
		/// </summary>
		public void SetFightClubResults(FightClubResultsData pResults)
		{
			FightClubResults = pResults;
		}

		protected override Kind DataKind { get { return Kind.FightClub; } }

		protected override void WriteContent(BinaryWriter pWriter)
		{
			ReplayFightClubData data = FightClubData;
			// Attacker before defender, each a uint; ReadContent reads them back with ReadUInt32
			// in the same order.
			pWriter.Write(data.GetFightClubPower(FightClubConsts.Team.Attacker));
			pWriter.Write(data.GetFightClubPower(FightClubConsts.Team.Defender));
			// Enums are written as int. The field order inside each lambda is mirrored by the
			// constructor arguments in ReadContent.
			WriteList(pWriter, data.FightClubDefendingHeroData, (w, d) => { w.Write((int)d.Lane); w.Write((int)d.Depth); w.Write(d.HeroId); w.Write(d.Level); w.Write(d.SkillLevel); w.Write(d.TalentId); });
			WriteList(pWriter, data.FightClubDeployedHeroes, (w, d) => { w.Write(d.Frame); w.Write((int)d.Lane); w.Write((int)d.Depth); w.Write(d.ServerIndexId); w.Write(d.HeroId); w.Write(d.Level); w.Write(d.SkillLevel); w.Write(d.TalentId); });
			WriteList(pWriter, data.FightClubClearDeployedAttackingHeroes, (w, d) => w.Write(d.Frame));
			WriteList(pWriter, data.FightClubHeroDeploymentFinished, (w, d) => w.Write(d.Frame));
			WriteList(pWriter, data.PreloadedHeros, (w, d) => { w.Write(d.HeroId); w.Write(d.Level); w.Write(d.Count); });

			FightClubResultsData results = FightClubResults;
			// A presence flag comes before the results, so a replay saved before the result is
			// known reads back with null results.
			pWriter.Write(results != null);
			if (results != null)
			{
				pWriter.Write(results.Rank);
				pWriter.Write(results.RankChange);
				pWriter.Write(results.HonourChange);
				pWriter.Write(results.IsAttackerVictorious);
				// ReadContent reads this back with ReadInt64 as the results constructor's last
				// argument.
				pWriter.Write(results.attackerUserId);
				// Each hero is written as ID, Level and isDead. ReadContent reads these two lists
				// as a count followed by that many triples, added through AddAttackerHero and
				// AddDefenderHero.
				WriteList(pWriter, results.AttackerHeroes, (w, h) => { w.Write(h.ID); w.Write(h.Level); w.Write(h.isDead); });
				WriteList(pWriter, results.DefenderHeroes, (w, h) => { w.Write(h.ID); w.Write(h.Level); w.Write(h.isDead); });
			}
		}

		protected override void ReadContent(BinaryReader pReader)
		{
			ReplayFightClubData data = FightClubData;
			data.SetFightClubPower(FightClubConsts.Team.Attacker, pReader.ReadUInt32());
			data.SetFightClubPower(FightClubConsts.Team.Defender, pReader.ReadUInt32());
			// C# evaluates arguments left to right, so the reads run in the order written: lane,
			// depth, hero id, level, skill level, talent id.
			ReadList(pReader, data.FightClubDefendingHeroData, r => new ReplayFightClubDefendingHeroData((FightClubConsts.DeploymentPosition)r.ReadInt32(), (FightClubConsts.SubPosition)r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, data.FightClubDeployedHeroes, r => new ReplayFightClubDeployedAttackingHeroData(r.ReadInt32(), (FightClubConsts.DeploymentPosition)r.ReadInt32(), (FightClubConsts.SubPosition)r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));
			ReadList(pReader, data.FightClubClearDeployedAttackingHeroes, r => new ReplayFightClubClearDeployedAttackingHeroesData(r.ReadInt32()));
			ReadList(pReader, data.FightClubHeroDeploymentFinished, r => new ReplayFightClubHeroDeploymentFinishedData(r.ReadInt32()));
			ReadList(pReader, data.PreloadedHeros, r => new ReplayPreloadedAttackingHeroData(r.ReadInt32(), r.ReadInt32(), r.ReadInt32()));

			// Cleared first, so reading data without results never leaves an earlier result in
			// place.
			FightClubResults = null;
			if (pReader.ReadBoolean())
			{
				int rank = pReader.ReadInt32();
				int rankChange = pReader.ReadInt32();
				int honourChange = pReader.ReadInt32();
				bool isAttackerVictorious = pReader.ReadBoolean();
				// The attacker user id is read after the victory flag, matching the write order.
				FightClubResultsData results = new FightClubResultsData(rank, rankChange, honourChange, isAttackerVictorious, pReader.ReadInt64());
				int count = ReadCount(pReader);
				for (int i = 0; i < count; i++)
				{
					results.AddAttackerHero(pReader.ReadInt32(), pReader.ReadInt32(), pReader.ReadBoolean());
				}
				count = ReadCount(pReader);
				for (int i = 0; i < count; i++)
				{
					results.AddDefenderHero(pReader.ReadInt32(), pReader.ReadInt32(), pReader.ReadBoolean());
				}
				FightClubResults = results;
			}
		}
	}
}
