/*
 * Loads defensive-battle configuration from one XML string and answers queries that join its
 * tables. LoadFromXML dispatches each root child table by KindID into rewards, tiers, trophies or
 * waves; tiers are DefensiveBattleDataItem entries, each with a Level and a wave range from
 * BeginID to EndID. Lookups scan tiers by Level, and several chain tables: a tier's image comes
 * from the wave table through its EndID, and a trophy image is found through a key the tier
 * derives from challenge time. LoadFromXML must run before any query, since every table starts
 * null.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Data
{
    public class DefensiveBattleDataBag : HereBeGangstersDataBag
    {
        public DefensiveBattleDataBag()
        {
        }

        public int MaxBattleID { get; protected set; }
        public DefensiveBattleRewardData BattleRewardData { get; protected set; }
        public DefensiveBattleData BattleData { get; protected set; }
        public DefensiveBattleTrophyData BattleTrophyData { get; protected set; }
        public DefensiveBattleWaveData BattleWaveData { get; protected set; }
        /// <summary>
        /// Returns BattleData's own array, so callers share it.
        /// </summary>
        public DefensiveBattleDataItem[] GetTierDatas()
        {
            return BattleData.Items;
        }

        /// <summary>
        /// Linear scan for the first tier whose Level matches; null when none does, the same result
        /// as BattleData.GetDataItem.
        /// </summary>
        public DefensiveBattleDataItem GetTierData( int pLevel )
        {
            foreach ( DefensiveBattleDataItem data in BattleData.Items )
            {
                if ( data.Level == pLevel )
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan of the reward table by ID; null if absent.
        /// </summary>
        public DefensiveBattleRewardDataItem GetRewardItem( int pRewardId )
        {
            foreach( DefensiveBattleRewardDataItem reward in BattleRewardData.Items )
            {
                if( reward.ID == pRewardId )
                {
                    return reward;
                }
            }

            return null;
        }

        public override int GetTierCount()
        {
            return GetTierDatas().Length;
        }

        /// <summary>
        /// Maps the highest wave reached to the tier to enter, expecting Items ordered and tiers
        /// numbered 1 to N; with tiers 1: 1–10, 2: 11–20, 3: 21–30 (BeginID–EndID), wave 0 gives 1,
        /// wave 15 falls in [11,20) and gives 2, wave 10 equals tier 1's EndID and also gives 2,
        /// and wave 30 or more gives 4, one past the last tier.
        /// </summary>
        public override int GetTopEnterTierLevel( int pTopWaveLevel )
        {
            DefensiveBattleDataItem tierFirst = GetTierDatas()[ 0 ];
            DefensiveBattleDataItem tierLast = GetTierDatas()[ GetTierCount() - 1 ];

            // pTopWaveLevel smaller than first tier data,then return first tier data 
            if (  pTopWaveLevel < tierFirst.BeginID)
            {
                 return tierFirst.Level;
            }

            //pTopWaveLevel >= last tier data end id
            if(pTopWaveLevel >= tierLast.EndID)
            {
                return tierLast.Level + 1; 
            }

            // A wave that matches no tier in the loop falls back to the first tier's level.
            int battleLevel = tierFirst.Level;

            // Level 1 is compared with GetEndWaveID(0), which is -1 unless a tier 0 exists, so for
            // it only the range test applies.
            for ( int level = 1; level <= GetTierCount(); level ++ )
            {
                DefensiveBattleDataItem tier = GetTierData( level );
                int preEndID = GetEndWaveID( level - 1 );
                if ( pTopWaveLevel == preEndID || ( pTopWaveLevel >= tier.BeginID && pTopWaveLevel < tier.EndID ) )
                {
                    battleLevel = tier.Level;
                    break;
                }
            }
            return battleLevel;
        }

        /// <summary>
        /// Total across all tiers, summing each tier's own wave count.
        /// </summary>
        public int GetWaveCount()
        {
            int waveCount = 0;
            foreach( DefensiveBattleDataItem item in BattleData.Items )
            {
                waveCount += item.GetWaveCount();
            }

            return waveCount;
        }

        public override int GetTierNameID( int pBattleLevel )
        {
            int nameID = -1;
            DefensiveBattleDataItem dataItem = BattleData.GetDataItem( pBattleLevel );
            if ( dataItem != null )
            {
                nameID = dataItem.LevelNameID;
            }
            return nameID;
        }
        /// <summary>
        /// Get the tier image name.
        /// </summary>
        public override string GetTierImage( int pBattleLevel )
        {
            string tierImageName = string.Empty;
            DefensiveBattleDataItem dataItem = BattleData.GetDataItem( pBattleLevel );
            if ( dataItem != null )
            {
                tierImageName = GetWaveImage( dataItem.EndID );
            }
            return tierImageName;
        }
        /// <summary>
        /// Get the wave image name.
        /// </summary>
        public string GetWaveImage( int pWaveID )
        {
            string waveImageID = string.Empty;
            DefensiveBattleWaveDataItem waveItem = BattleWaveData.GetDataItem( pWaveID );
            if( waveItem != null )
            {
                waveImageID = waveItem.Image;
            }

            return waveImageID;
        }

        public int GetBeginWaveID( int pBattleLevel )
        {
            int waveID = -1;
            DefensiveBattleDataItem dataItem = BattleData.GetDataItem( pBattleLevel );
            if ( dataItem != null )
            {
                waveID = dataItem.BeginID;
            }
            return waveID;
        }

        public int GetEndWaveID( int pBattleLevel )
        {
            int waveID = -1;
            DefensiveBattleDataItem dataItem = BattleData.GetDataItem( pBattleLevel );
            if ( dataItem != null )
            {
                waveID = dataItem.EndID;
            }
            return waveID;
        }

        /// <summary>
        /// Converts a wave ID into its 1-based position within the tier: with BeginID 11, wave 13
        /// gives 3; the wave is not checked against the tier's range, so a wave before BeginID
        /// gives 0 or less, and -1 means the tier was not found.
        /// </summary>
        public int GetCurrentWaveFromID( int pBattleLevel, int pWaveID )
        {
            int waveIndex = -1;
            DefensiveBattleDataItem dataItem = BattleData.GetDataItem( pBattleLevel );
            if ( dataItem != null )
            {
                int beginID = dataItem.BeginID;
                int endID = dataItem.EndID;
                waveIndex = pWaveID - beginID + 1;
            }
            return waveIndex;
        }

        public override int GetStoryID( int pBattleLevel )
        {
            int waveID = -1;
            DefensiveBattleDataItem dataItem = BattleData.GetDataItem( pBattleLevel );
            if ( dataItem != null )
            {
                waveID = dataItem.StoryID;
            }
            return waveID;
        }
        /// <summary>
        /// Unlike the other per-tier lookups this one has no not-found branch, so pBattleLevel must
        /// name an existing tier; the tier maps the challenge time to a trophy key, the trophy
        /// table maps that key to an image, and an empty key yields an empty string.
        /// </summary>
        public string GetTrophyImage( int pBattleLevel, uint pChallengeTime )
        {
            DefensiveBattleDataItem battleDataItem = BattleData.GetDataItem( pBattleLevel );
            string trophyImage = string.Empty;
            string trophyKey = battleDataItem.GetTrophyKey( pChallengeTime );
            if ( !string.IsNullOrEmpty( trophyKey ) )
            {
                trophyImage = BattleTrophyData.GetTrophyImage( trophyKey );
            }
            return trophyImage;
        }

        public uint GetNextTrophyTime( int pBattleLevel, uint pChallengeTime )
        {
            DefensiveBattleDataItem battleDataItem = BattleData.GetDataItem( pBattleLevel );
            return battleDataItem.GetNextTrophyTime( pChallengeTime );
        }

        /// <summary>
        /// Passes the next trophy key straight to the trophy table, without the empty-key check
        /// that GetTrophyImage applies.
        /// </summary>
        public int GetNextTrophyDescriptionID( int pBattleLevel, uint pChallengeTime )
        {
            DefensiveBattleDataItem battleDataItem = BattleData.GetDataItem( pBattleLevel );
            string nextTrophyKey = battleDataItem.GetNextTrophyKey( pChallengeTime );
            return BattleTrophyData.GetTrophyDescriptionID( nextTrophyKey );
        }

        public void LoadFromXML( string pXmlString )
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(pXmlString);
            XmlElement elemRoot = document.DocumentElement;
            // The root element goes through the HereBeGangstersDataBag load first, then
            // MaxBattleID and the child tables are read from it.
            base.Load( elemRoot );

            MaxBattleID = XmlHelper.ReadIntegerAttribute( elemRoot, "MaxBattleID" );

            XmlNodeList childNodes = elemRoot.ChildNodes;
            foreach ( XmlNode node in childNodes)
            {
                if ( node is XmlElement )
                {
                    XmlElement childElem = (XmlElement)node;
                    // Any direct child whose name begins with "List" is dispatched on its KindID:
                    // 0 rewards, 1 tiers, 2 trophies, 3 waves; other KindIDs are ignored, a
                    // repeated KindID replaces the earlier table, and a kind that never appears
                    // leaves its property null.
                    if ( childElem.Name.StartsWith("List") )
                    {
                        // process kind of data
                        int kindId = XmlHelper.ReadIntegerAttribute( childElem, "KindID");
                        switch( kindId )
                        {
                            //kind 0
                            case 0:
                                BattleRewardData = new DefensiveBattleRewardData();
                                BattleRewardData.Load(childElem);
                                break;
                            case 1:
                                BattleData = new DefensiveBattleData();
                                BattleData.Load(childElem);
                                break;
                            case 2:
                                BattleTrophyData = new DefensiveBattleTrophyData();
                                BattleTrophyData.Load( childElem );
                                break;
                            case 3:
                                BattleWaveData = new DefensiveBattleWaveData();
                                BattleWaveData.Load( childElem );
                                break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Tier table holding one DefensiveBattleDataItem per child element whose name starts with
    /// "Battle", each of which loads its own attributes.
    /// </summary>
    public class DefensiveBattleData
    {
        public DefensiveBattleData()
        {

        }

        public int KindID { get; protected set; }

        public DefensiveBattleDataItem[] Items { get; protected set; }

        /// <summary>
        /// Returns the first item with a matching Level, or null; the cost grows linearly with the
        /// number of tiers.
        /// </summary>
        public DefensiveBattleDataItem GetDataItem( int pBattleLevel )
        {
            DefensiveBattleDataItem reward = null;
            foreach ( DefensiveBattleDataItem item in Items )
            {
                if ( pBattleLevel == item.Level )
                {
                    reward = item;
                    break;
                }
            }
            return reward;
        }

        public void Load( XmlElement pXmlElem )
        {
            // read identify
            KindID = XmlHelper.ReadIntegerAttribute( pXmlElem, "KindID" );
            // read reward list
            int battleCount = XmlHelper.CountChildElements( pXmlElem, "Battle", XmlHelper.NameComparison.StartsWith );
            Items = new DefensiveBattleDataItem[ battleCount ];
            XmlNodeList childNodes = pXmlElem.ChildNodes;
            int index = 0;
            foreach ( XmlNode node in childNodes )
            {
                if ( node is XmlElement )
                {
                    XmlElement childElem = (XmlElement)node;
                    if ( childElem.Name.StartsWith( "Battle" ) )
                    {
                        DefensiveBattleDataItem reward = new DefensiveBattleDataItem();
                        reward.Load( childElem );
                        Items[ index ] = reward;
                        index++;
                    }
                }
            }
        }
    }
}
