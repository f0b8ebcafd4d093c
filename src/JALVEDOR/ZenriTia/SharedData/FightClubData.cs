/*
 * Holds the client's ranking-arena state: the enemy list, the battle report list and a friendly
 * player's defense heroes, together with the timers, honor, rank and remaining battle chances.
 * Data comes in through the Set, Update and Add methods. The lists are appended to without
 * de-duplication and read back either by linear search or as the live list. Clear resets
 * everything, including the hasBeenSet flag that SetHasData raises. RacingReportEntity and
 * RacingEnemyEntity are the plain records kept in those lists.
 */
using System;
using System.Collections.Generic;
namespace JALVEDOR.ZenriTia.SharedData
{
	
	/// <summary>
	/// Games client data for ranking
	/// </summary>	
	public class FightClubData
	{
	    /// <summary>
	    /// Filled by UpdateEnemyHeroData; returned as-is by GetRacingEnemyList.
	    /// </summary>
	    private readonly List<RacingEnemyEntity> racingEnemyList;
	    private readonly List<RacingReportEntity> racingReportList;
	    /// <summary>
	    /// Defense heroes of the friendly being viewed; filled by AddFriendlyDefenseHero.
	    /// </summary>
	    private readonly List<MSG_RacingHeroInfo> friendlyDefenseHeroList;

        public const string FIGHT_CLUB_DATA_ID = "JALVEDOR.SharedData.FightClubData";
        public const int MAX_RACINGHERONUM = 6;
        public const int RACINGHERONUM = 6;
        /// <summary>
        /// Cost of buying back the missing chances under a ceiling of 5, at 50 each. For example,
        /// BattleChances 2 gives (5 - 2) * 50 = 150. The result turns negative once BattleChances
        /// is above 5.
        /// </summary>
        public int BuyBattleChancesFee { get { return ( 5 - BattleChances ) * 50; } }
        /// <summary>
        /// Uses the same ceiling of 5: with BattleChances 2, 3 can be bought.
        /// </summary>
        public int CanBuyBattleChances { get { return 5 - BattleChances; } }
		
        public FightClubData()
        {
            racingEnemyList = new List<RacingEnemyEntity>();
            racingReportList = new List<RacingReportEntity>();
            friendlyDefenseHeroList = new List<MSG_RacingHeroInfo>(); 
        }
        public float RacingRewardTime { get; private set; }
        public float RacingRefreshTime { get; private set; }
        public int RewardValue { get; private set; }
        public int HonorPoint { get; private set; }
        public int Time { get; private set; }
        public uint RankingId { get; private set; }
        public int BattleChances { get; private set; }
        /// <summary>
        /// False after construction and after Clear; set only by SetHasData.
        /// </summary>
        public bool hasBeenSet { get; private set; }
        public void Clear()
        {
            racingEnemyList.Clear();
            racingReportList.Clear();
            friendlyDefenseHeroList.Clear();
            RacingRewardTime = 0;
            RacingRefreshTime = 0;
            RewardValue = 0;
            HonorPoint = 0;
            Time = 0;
            RankingId = 0;
            BattleChances = 0;
            hasBeenSet = false;
        }
        public void SetBattleChances(int pValue)
        {
            BattleChances = pValue;
        }
        /// <summary>
        /// The uint is stored widened to float.
        /// </summary>
        public void SetRacingRefreshTime(uint pValue)//CD for fighting opponents
        {
            RacingRefreshTime = pValue;
        }

        /// <summary>
        /// pValue is cast to int before it is stored as float, so any value above int.MaxValue
        /// comes out negative.
        /// </summary>
        public void SetRacingRewardTime(uint pValue)//honor rank rewars time
        {
            RacingRewardTime = (int)pValue;
        }
        public void SetRankingId(uint pId)
        {
            RankingId = pId;
        }
        public void SetRewardValue(int pValue)
        {
            RewardValue = pValue;
        }
        public void SetHonorPoint(int pPoint)
        {
            HonorPoint = pPoint;
        }

        /// <summary>
        /// Appends without checking for an existing UserId, so repeated updates leave duplicates,
        /// and GetEnemyEntity then returns the earliest one.
        /// </summary>
        public void UpdateEnemyHeroData(RacingEnemyEntity pData)
	    {
            racingEnemyList.Add(pData);
	    }
        /// <summary>
        /// Linear scan that returns the first entry with a matching UserId, or null if there is
        /// none.
        /// </summary>
        public RacingEnemyEntity GetEnemyEntity(long pId)
	    {
            RacingEnemyEntity entity = null;
            for (int i = 0; i < racingEnemyList.Count; i++)
            {
                if (racingEnemyList[i].UserId == pId)
                {
                    entity = racingEnemyList[i];
                    break;
                }
            }
            return entity;
	    }

        public void ClearRacingEnemyList()
        {
            racingEnemyList.Clear();
        }

        /// <summary>
        /// Returns the internal list, so changes made by the caller affect this object.
        /// </summary>
        public List<RacingEnemyEntity> GetRacingEnemyList()
        {
            return racingEnemyList;
        }


        /// <summary>
        /// Appends without checking ReportId; GetReportEntity returns the first match.
        /// </summary>
        public void UpdateRacingReportData(RacingReportEntity pData)
        {
            racingReportList.Add(pData);
        }
        public List<RacingReportEntity> GetRacingReportList()
        {
            return racingReportList;
        }
        public void ClearRacingReportList()
        {
            racingReportList.Clear();
        }
        /// <summary>
        /// Linear scan by ReportId that returns the first match, or null.
        /// </summary>
        public RacingReportEntity GetReportEntity(uint pId)
        {
            RacingReportEntity report = null;
            for (int i = 0; i < racingReportList.Count; i++)
            {
                if (racingReportList[i].ReportId == pId)
                {
                    report = racingReportList[i];
                    break;
                }
            }
            return report;
        }


        /******        Methods to store the defense-heroes of a friendly.           ******/
        public void AddFriendlyDefenseHero(MSG_RacingHeroInfo hero)
        {
            friendlyDefenseHeroList.Add(hero);
        }
        public void ClearFriendlyDefenseHeroes()
        {
            friendlyDefenseHeroList.Clear();
        }
        /// <summary>
        /// Returns the internal list rather than a copy.
        /// </summary>
        public List<MSG_RacingHeroInfo> GetFriendlyDefenseHeroList()
        {
            return friendlyDefenseHeroList;
        }


        public void SetHasData()
        {
            hasBeenSet = true;
        }
        
	}



	/// <summary>
	/// racingReportList record
	/// </summary>

	public class RacingReportEntity
    {
        public uint ReportId = 0;       
        public int Type = 0;        
        public uint Time;
        public int ReportDate;
        public int RankChange = 0;
        public string Name = "";
        public string txtContent = ""; 
    }


	/// <summary>
	/// racingEnemy entity 
	/// </summary>

    public class RacingEnemyEntity
    {
        public long UserId = 0;
        public int ServerIndexId { get; set; }
        public int EnemyId { get; set; } 
        public uint BattlePower = 0;               
        public string Name = null;        
        public uint RankId = 0;      
        public int HeadHeroId = 0;        
        public int Quality = 0;        
        public byte HeroLen = 0;        
        public string IconS { get; set; }
        public string IconA { get; set; }
        public MSG_RacingHeroInfo[] HeroData = null;
        public byte BuildingLevel = 0;
        public RacingEnemyEntity()
        {
            // Allocates MAX_RACINGHERONUM (6) slots up front, so HeroData is not null after
            // construction; slots that are never filled hold the element type's default.
            HeroData = new MSG_RacingHeroInfo[FightClubData.MAX_RACINGHERONUM];
        }
    }
}
