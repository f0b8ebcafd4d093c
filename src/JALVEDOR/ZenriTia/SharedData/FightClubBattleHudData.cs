/*
 * Keeps the client-side state of a fight-club battle screen: a master map of hero items keyed by
 * item Id (MarkHeroMap), attacker and defender maps filled as heroes are deployed, three lanes of
 * road points, and the names, HP progress and honor figures shown on the HUD. Items enter through
 * UpdateMarkHeroData. The deploy calls flip an item's Deployed flag and then run
 * SelectFirstAvailableItem, which walks GetSortedHeroList and selects the highest-ranked
 * undeployed item, if there is one. RecordHerosUsed takes a HeroId-to-Level snapshot of both
 * sides, which survives ClearDeployment and ClearData and is replaced only by Clear or the next
 * RecordHerosUsed.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// One hero item in the battle HUD. Because it is a class, the same instance can sit in
    /// MarkHeroMap and in the attacker or defender map at once, so a field changed through one map
    /// shows in the others.
    /// </summary>
    public class FightClubBattleHeroEntity
    {
        /// <summary>
        /// Key of MarkHeroMap and AttackerHeroMap; unique per item, unlike HeroId.
        /// </summary>
        public int Id;//item Unique Id
        /// <summary>
        /// Key of DefenderHeroMap and of the LastAttackers/LastDefenders snapshots.
        /// </summary>
        public int HeroId;  //hero Id (differents item may has same id)
        public string Icon;
        public int Level;
        public int Star;
        public bool Selected;
        public int Position;
        public bool Deployed;
        public int SkillLevel;
        public int TalentId;
        public string Name;// hero Name
        public int PositionIndex;// 排序
        /*
         * hero的 显示顺序按 level的优先级 quality,HeroId,Id，因此数据显示顺序应该要和 MarkHeroMap 里面的数据一致
         */

        public HeroQuality Quality;
        /// <summary>
        /// HeroId, Star, SkillLevel, TalentId and Quality keep their type defaults; the string
        /// fields start empty rather than null.
        /// </summary>
        public FightClubBattleHeroEntity()
        {
            PositionIndex = 0;
            Name = string.Empty;
            Deployed = false;
            Position = 0;
            Id = 0;
            Icon = string.Empty;
            Level = 0;
            Selected = false;
        }

        /// <summary>
        /// Builds a text key whose plain ascending order matches GetSortedHeroList: higher Level,
        /// then higher Quality, HeroId and Id come first. Each part is inverted and zero-padded.
        /// Example: Level 5, Quality value 2, HeroId 101, Id 42 gives "994_7_9898_9999999957". The
        /// order only holds while Level stays within 0–999, Quality within 0–9, HeroId within
        /// 0–9999 and Id is non-negative, because a value outside its range changes the digit
        /// width.
        /// </summary>
        public string GetSortString()
        {
            string sortKey =
                ( 999 - Level).ToString( "D3" ) + "_" +
                ( 9 - (int)Quality ).ToString( "D1" ) + "_" +
                ( 9999 - HeroId ).ToString( "D4" ) + "_" +
                ( 9999999999 - Id ).ToString( "D10" );
            return sortKey;
        }
    }

    public class FightClubBattleHudData
    {
        public const string FIGHT_CLUB_BATTLE_HUD_DATA_ID = "JALVEDOR.SharedData.FightClubBattleHudData";

        /// <summary>
        /// current 3 minute
        /// </summary>
        public  const uint   ARENA_BATTLE_TIME = 180;
        /// <summary>
        /// current 30 seconds
        /// </summary>
        public const uint   ARENA_BATTLE_READY = 30;

        /// <summary>
        /// Keyed by the item Id passed to DeployItemToBattle, which is the same key as MarkHeroMap.
        /// </summary>
        private readonly Dictionary<int, FightClubBattleHeroEntity> AttackerHeroMap;
        /// <summary>
        /// Keyed by HeroId, so adding a second entity with the same HeroId replaces the first.
        /// </summary>
        private readonly Dictionary<int, FightClubBattleHeroEntity> DefenderHeroMap;
        /// <summary>
        /// Master table of every hero item, keyed by FightClubBattleHeroEntity.Id; the deploy,
        /// select and sort methods all read it.
        /// </summary>
        private readonly Dictionary<int,FightClubBattleHeroEntity> MarkHeroMap;
		/// <summary>
		/// Road lanes, each a list of points; the constructor fixes the lane count at 3 and nothing
		/// adds or removes lanes afterwards.
		/// </summary>
		private readonly List<List<Point>> Road;

		public FightClubBattleHudData()
		{
            AttackerHeroMap = new Dictionary<int, FightClubBattleHeroEntity>();
            DefenderHeroMap = new Dictionary<int, FightClubBattleHeroEntity>();
            MarkHeroMap     = new Dictionary<int, FightClubBattleHeroEntity>();
            Road            =    new List< List<Point>>();
			for (int i =0 ; i < 3 ; i++)
			{
                List<Point> subRoad = new List<Point>();//add sub road
			    Road.Add(subRoad );
			}
            // -1 stands for no selection; Clear restores it.
            CurrentSelectedHeroId = -1;
		}
        /// <summary>
        /// Null until RecordHerosUsed or Clear first runs; maps HeroId to Level.
        /// </summary>
        public Dictionary<int, int> LastAttackers { get; private set; }
        public Dictionary<int, int> LastDefenders { get; private set; }
        public float HpPlayerProgress { get; private set; }
        public float HpEnemyProgress { get; private set; }

        public string PlayerName { get; private set; }
        public string EnemyName { get; private set; }
        public int WinHonor { get; private set; }
        public int LoseHonor { get; private set; }
        public uint WinRankChange { get; private set; }
        public int CurrentSelectedHeroId { get; private set; }

        public void SetPlayerProgress( float pValue )
        {
            HpPlayerProgress = pValue;
        }
        public void SetHpEnemyProgress( float pValue)
        {
            HpEnemyProgress = pValue;
        }

        public void SetPlayerName( string pValue)
        {
            PlayerName = pValue;
        }

        public void SetEnemyName( string pValue )
        {
            EnemyName = pValue;
        }

        public void SetWinHonor( int pValue)
        {
            WinHonor = pValue;
        }

        public void SetLoseHonor( int pValue)
        {
            LoseHonor = pValue;
        }

        public void SetWinRankChange( uint pValue )
        {
            WinRankChange = pValue;
        }

        /// <summary>
        /// Copies the values into a new list, so callers may change the list freely. The order
        /// follows dictionary enumeration, not GetSortedHeroList.
        /// </summary>
        public List<FightClubBattleHeroEntity> GetAttackerHeroList()
        {
            List<FightClubBattleHeroEntity> list = new List<FightClubBattleHeroEntity>();
            foreach (KeyValuePair<int, FightClubBattleHeroEntity> removeHero in AttackerHeroMap)
            {
                list.Add(removeHero.Value);
            }
            return list;
        }

        public void ClearDefenseHeroMap()
        {
            DefenderHeroMap.Clear();
        }

        public void AddHeroEntityToDefenseMap( FightClubBattleHeroEntity pData)
        {
            DefenderHeroMap[ pData.HeroId ] = pData;
        }

        public List<FightClubBattleHeroEntity> GetDefenderHeroList()
        {
            List<FightClubBattleHeroEntity> list = new List<FightClubBattleHeroEntity>();
            foreach (KeyValuePair<int, FightClubBattleHeroEntity> removeHero in DefenderHeroMap)
            {
                list.Add(removeHero.Value);
            }
            return list;
        }

        /// <summary>
        /// Replaces both snapshots with fresh dictionaries. Dictionary.Add throws ArgumentException
        /// if two attacker entries share a HeroId, since AttackerHeroMap is keyed by item Id and
        /// can hold the same HeroId twice. The defender side cannot collide because DefenderHeroMap
        /// is already keyed by HeroId.
        /// </summary>
        public void RecordHerosUsed( )
        {
            LastAttackers = new Dictionary<int, int>();
            LastDefenders = new Dictionary<int, int>();

            foreach( FightClubBattleHeroEntity herovalue in GetAttackerHeroList() )
            {
                LastAttackers.Add( herovalue.HeroId , herovalue.Level );
            }

            foreach (FightClubBattleHeroEntity value in GetDefenderHeroList())
            {
                LastDefenders.Add( value.HeroId , value.Level);
            }
        }

        /// <summary>
        /// Full reset. All three hero maps and every lane are emptied, but the three lanes
        /// themselves stay. The snapshots become empty dictionaries rather than null, and the
        /// selection goes back to -1.
        /// </summary>
        public void Clear()
        {
            ClearData();
            ClearRoadData();
            LastAttackers = new Dictionary<int, int>();
            LastDefenders = new Dictionary<int, int>();
            CurrentSelectedHeroId = -1;
        }

        /// <summary>
        /// Filters MarkHeroMap, not DefenderHeroMap, so it returns every item marked Deployed,
        /// whichever deploy call set the flag.
        /// </summary>
        public List<FightClubBattleHeroEntity> GetDeployItemListInDefense()
        {
            List<FightClubBattleHeroEntity> list = new List<FightClubBattleHeroEntity>();
            foreach( FightClubBattleHeroEntity data in MarkHeroMap.Values )
            {
                if( data.Deployed == true )
                {
                    list.Add( data );
                }
            }
            return list;
        }

        /// <summary>
        /// Matches on HeroId, so only the first item found with that HeroId changes. The write-back
        /// stores the same reference under its own Id, and the loop stops right after it.
        /// DefenderHeroMap is not touched here.
        /// </summary>
        public void DeployItemToDefense( int pHeroId , bool pDeployed )
        {
            foreach( FightClubBattleHeroEntity data in MarkHeroMap.Values )
            {
                if( data.HeroId == pHeroId )
                {
                    data.Deployed = pDeployed;
                    MarkHeroMap[ data.Id ] = data;
                    break;
                }
            }

            SelectFirstAvailableItem();
        }

        /// <summary>
        /// pHeroId is looked up as a MarkHeroMap key, which is an item Id. An unknown key changes
        /// nothing, but the reselection still runs. The entity is written into AttackerHeroMap
        /// under that key whatever the value of pDeployed.
        /// </summary>
        public void DeployItemToBattle(int pHeroId, bool pDeployed)
        {
            if (MarkHeroMap.ContainsKey(pHeroId))
            {
                FightClubBattleHeroEntity data = MarkHeroMap[pHeroId];
                if (data != null)
                {
                    data.Deployed = pDeployed;
                    MarkHeroMap[pHeroId] = data;
                    AttackerHeroMap[pHeroId] = data;
                }
            }

            SelectFirstAvailableItem();
        }

        /// <summary>
        /// Uses the same item-Id key as DeployItemToBattle; unknown ids and null entries count as
        /// not deployed.
        /// </summary>
        public bool IsDeployed( int pHeroId )
        {
            if( MarkHeroMap.ContainsKey( pHeroId ) )
            {
                FightClubBattleHeroEntity data = MarkHeroMap[ pHeroId ];
                if( data != null )
                {
                    return data.Deployed;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares against item Id and deselects every other item. If nothing matches, all items
        /// end deselected and CurrentSelectedHeroId keeps its old value. The matching item's Id
        /// becomes CurrentSelectedHeroId even when pSelected is false.
        /// </summary>
        public void SelectItem( int pHeroId, bool pSelected )
        {
            foreach( FightClubBattleHeroEntity data in MarkHeroMap.Values )
            {
                if( data.Id == pHeroId )
                {
                    data.Selected = pSelected;
                    CurrentSelectedHeroId = data.Id;
                }
                else
                {
                    data.Selected = false;
                }
            }
        }

        /// <summary>
        /// select the first available item to deploy or retreat
        /// </summary>
        public void SelectFirstAvailableItem()
        {
            // If every item is deployed, the loop finds nothing and the current selection is left
            // as it was.
            List<FightClubBattleHeroEntity> heroList = GetSortedHeroList();
            foreach( FightClubBattleHeroEntity heroData in heroList )
            {
                if( heroData.Deployed == false  )
                {
                    SelectItem(heroData.Id ,true );
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps every item in MarkHeroMap but clears its Selected and Deployed flags;
        /// CurrentSelectedHeroId, the road lanes and the snapshots are left as they are.
        /// </summary>
        public void ClearDeployment()
        {
            AttackerHeroMap.Clear();
            DefenderHeroMap.Clear();
            foreach( FightClubBattleHeroEntity data in MarkHeroMap.Values )
            {
                data.Selected = false;
                data.Deployed = false;
            }
        }

		/// <summary>
		/// Empties each lane but keeps the lane lists, so GetRoadTypeCount still returns 3.
		/// </summary>
		public void ClearRoadData()
		{
		    for( int i =0 ; i < Road.Count ; i ++)
		    {
		        Road[i].Clear();
		    }
		}

		public int GetRoadTypeCount()
		{
		    return Road.Count;
		}

		/// <summary>
		/// pType picks lane 0, 1 or 2; any other value is dropped without error.
		/// </summary>
		public void AddRoadPosition( int pType , int x, int y )
		{
			if(pType <0 || pType >= Road.Count )
			{
				return;
			}

			Point point = new Point();
			point.X    = x;
			point.Y    = y;
            Road[ pType ].Add( point );   //add road position
        }

        /// <summary>
        /// Leaves the road lanes, the snapshots and the selection id untouched; Clear calls this
        /// and then resets those as well.
        /// </summary>
        public void ClearData()
        {
            AttackerHeroMap.Clear();
            DefenderHeroMap.Clear();
            MarkHeroMap.Clear();
        }

        public void RemoveMarkHeroData( int id )
        {
            MarkHeroMap.Remove(id);
        }

        /// <summary>
        /// Inserts or replaces by Id; unlike the deploy calls, it does not reselect.
        /// </summary>
        public void UpdateMarkHeroData(FightClubBattleHeroEntity pData)
        {
            MarkHeroMap[pData.Id] = pData;
        }


        /// <summary>
        /// Returns null for an unknown id rather than throwing.
        /// </summary>
        public FightClubBattleHeroEntity GetBattleHeroEntity(int pId)
        {
            if (MarkHeroMap.ContainsKey(pId))
                return MarkHeroMap[pId];
            return null;
        }

        public int GetHeroCount()
        {
            return MarkHeroMap.Count;
        }

        /// <summary>
        /// Returns the dictionary itself, so changes made by the caller alter this object's state
        /// directly.
        /// </summary>
        public Dictionary<int,FightClubBattleHeroEntity> GetHeroEntityMap()
        {
            return MarkHeroMap;
        }

        /// <summary>
        /// Copies MarkHeroMap into a new list and sorts it in descending order by Level, then
        /// Quality (compared by enum value), then HeroId, then Id. Example: with equal Level and
        /// Quality, HeroId 7 comes before HeroId 3. Items equal on all four keys compare as 0, and
        /// List.Sort does not keep their original order.
        /// </summary>
        public List<FightClubBattleHeroEntity> GetSortedHeroList()
        {
            List<FightClubBattleHeroEntity> list = new List<FightClubBattleHeroEntity>();

            foreach ( FightClubBattleHeroEntity value in MarkHeroMap.Values)
            {
                list.Add(value);
            }

            list.Sort( (x,y) =>
            {
                if( x.Level != y.Level )
                {
                    return x.Level > y.Level ? -1 : 1;
                }

                if( x.Quality != y.Quality )
                {
                    return x.Quality > y.Quality ? -1 : 1;
                }

                if( x.HeroId != y.HeroId )
                {
                    return x.HeroId > y.HeroId ? -1 : 1;
                }

                if( x.Id != y.Id )
                {
                    return x.Id > y.Id ? -1 : 1;
                }

                return 0;
            } );

            return list;
        }

        /// <summary>
        /// A value type, so each point added to a lane is stored as its own copy.
        /// </summary>
        public struct Point
        {
            public int X { get; set; }
            public int Y { get; set; }
        }
    }
}
