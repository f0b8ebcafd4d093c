/*
 * Holds one kind of corps table loaded from XML. CorpsData.Load turns each "List" child element
 * into a CorpsDataItem, keeps the items in file order, and indexes them by their ID and Level
 * attributes. Each CorpsDataItem reads its text and array attributes, plus every integer attribute
 * whose XML name matches an Attribute enum name. Lookups use the two maps, or scan the ordered
 * list for a GroupID and Level pair, and all of them need Load to have run first.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class CorpsData
    {
		/// <summary>
		/// Filled by Load and null until then, so before loading the map getters return null and
		/// the single-key lookups also return null.
		/// </summary>
		private Dictionary<int, CorpsDataItem> idCorpsMap=null;
		/// <summary>
		/// Keyed by the Level attribute. When two entries share a level, the later one in the file
		/// replaces the earlier here, whereas the GroupID-and-Level scan returns the earlier one.
		/// </summary>
		private Dictionary<int, CorpsDataItem> levelCorpsMap=null;
		/// <summary>
		/// All loaded entries in file order, including those with no ID or Level. Only the
		/// GroupID-and-Level scan reads it.
		/// </summary>
		private List<CorpsDataItem> corpsList=null;

        public CorpsData()
        {
        }
    
		/// <summary>
		/// Taken from the element's KindID attribute in Load. CorpsDataBag uses it as this table's
		/// slot in its array.
		/// </summary>
		public int KindID { get; protected set; }
		

        /// <summary>
        /// 获取指定军团数据列表
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, CorpsDataItem> GetCorpLevelDataMap()
        {
            return levelCorpsMap;
        }

        public Dictionary<int, CorpsDataItem> GetCorpIDDataMap()
        {
            return idCorpsMap;
        }

        public CorpsDataItem GetCorpLevelData(int pLevel)
        {
            CorpsDataItem corp = null;
            // A missing level and an unloaded table both give null rather than an exception, so
            // callers must check the result.
            if (levelCorpsMap == null || !levelCorpsMap.ContainsKey(pLevel))
            {
                return corp;
            }

            corp = levelCorpsMap[pLevel];
            return corp;
        }

        public CorpsDataItem GetCorpIDData(int pID)
        {
            CorpsDataItem corp = null;
            if (idCorpsMap == null || !idCorpsMap.ContainsKey(pID))
            {
                return corp;
            }

            corp = idCorpsMap[pID];
            return corp;

        }



        /// <summary>
        /// Despite the name, this scans every loaded entry, not the ID map. It throws if Load has not run.
        /// </summary>
        public CorpsDataItem GetCorpIDData(int pGroupID, int pLevel)
        {

            List<CorpsDataItem>.Enumerator enumerator = corpsList.GetEnumerator();

            while (enumerator.MoveNext())
            {
                CorpsDataItem corp = enumerator.Current;

                //遍历查找对应的CorpDataItem。
                if (corp != null && corp.HasAttribute(CorpsDataItem.Attribute.GroupID) && corp.HasAttribute(CorpsDataItem.Attribute.Level))
                {
                    // For several matching entries the first in file order is returned.
                    if (corp.GetAttribute(CorpsDataItem.Attribute.GroupID) == pGroupID
                        && corp.GetAttribute(CorpsDataItem.Attribute.Level) == pLevel)
                    {
                        return corp;
                    }
                }

            }

            return null;

        }
		
        /// <summary>
        /// Replaces any earlier contents, because each call builds new collections, so reloading
        /// never merges with old data. Only direct child elements named exactly "List" become
        /// entries, and other elements and text nodes are skipped.
        /// </summary>
        public void Load( XmlElement pXmlElem )
        {
			this.KindID = XmlHelper.ReadIntegerAttribute( pXmlElem, "KindID" );
				//等级-数据的映射
			levelCorpsMap = new Dictionary<int, CorpsDataItem>();
				//英雄ID-数据的映射
			idCorpsMap = new Dictionary<int, CorpsDataItem>();
			corpsList = new List<CorpsDataItem>();
				
			XmlNodeList childNodeLists = pXmlElem.ChildNodes;
					
			foreach( XmlNode node in childNodeLists )
			{
				if( node is XmlElement )
				{
					XmlElement element = (XmlElement)node;
					if (element.Name.Equals("List"))
					{ 
                        //listItem
					   CorpsDataItem item = new CorpsDataItem();
					   item.Load(element);
					   corpsList.Add(item);

                        if (item.HasAttribute(CorpsDataItem.Attribute.ID))
                        {
                            // Indexer assignment rather than Add, so a repeated ID keeps the last
                            // entry instead of throwing.
                            idCorpsMap[item.GetAttribute(CorpsDataItem.Attribute.ID)] = item;
                        }


                        
                        if (item.HasAttribute(CorpsDataItem.Attribute.Level))
                        {
						   levelCorpsMap[item.GetAttribute(CorpsDataItem.Attribute.Level)] = item;
					   }
                   }
            
			}
		}
	}
	

        
    }
	
    public class CorpsDataItem
    {
        /// <summary>
        /// The kinds (List KindID) of the alliance table: the alliance levels and the buffs it sells.
        /// </summary>
        public enum GroupID
        {
            Corps = 0,
            Buff = 1,
        }

        /// <summary>
        /// Member names double as XML attribute names, so renaming a member changes which attribute
        /// is read.
        /// </summary>
        public enum Attribute
        {
			//ID
            ID=0,
		
			//名称
            NameId,
		
			//文本说明
            TextId,
			
			//统帅等级
			Level,
            


			//升级基准金钱
			CostMoney,
			
			//同时领取人数 
			LeaguerNum,
			
			//升级增加基准金币
			UpgradeMoney,
			
			//数量
			Num,
			
			//捐助基础帮贡
			DonateMoney,
			
			GroupID,
			
			FrontID,

			//军团增加魔法加成
			MagicID,
			
			//军团添加技能加成
			SkillID,
			
			//上限金额
			Cash,
			
			//个人购买金钱
			Buy_PersonalMoney,
			
			//资源增加值
			ResourcesAddition,
			
			//减伤
			LowerHurt,
			
			//军团贡献值
			Honor,
			
			//提升时间
			Time,
			
			//升级显示位置
			PosX,
			PosY,
			
			//HP加成
			HP,
        }

        /// <summary>
        /// Holds only the attributes present on the element. It is null until Load runs, so
        /// HasAttribute and GetAttribute need Load first.
        /// </summary>
        private Dictionary<Attribute, int> attributesMap;

        public CorpsDataItem()
        {

        }

        public string Comment { get; protected set; }
        public string Name { get; protected set; }
        public string ImageIcon { get; protected set; }
        public int[] HeroID { get; protected set; }
        public int[] RankHonor { get; protected set; }

        public bool HasAttribute(Attribute pAttr)
        {
            return attributesMap.ContainsKey(pAttr);
        }

        /// <summary>
        /// Throws KeyNotFoundException when the attribute was absent in the XML, which is why
        /// callers test HasAttribute first.
        /// </summary>
        public int GetAttribute(Attribute pAttr)
        {
            return attributesMap[pAttr];
        }

		/// <summary>
		/// Virtual, so a subclass can read more attributes. An override that skips base.Load leaves
		/// the attribute map null.
		/// </summary>
		public virtual void Load( XmlElement pXmlElem )
        {
            this.Comment = XmlHelper.ReadStringAttribute(pXmlElem, "Comment", string.Empty);
            this.ImageIcon = XmlHelper.ReadStringAttribute(pXmlElem, "ImageIcon", string.Empty);
            this.RankHonor = XmlHelper.ReadIntegerArrayAttribute(pXmlElem, "RankHonor");
            this.Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name", string.Empty);
            this.HeroID = XmlHelper.ReadIntegerArrayAttribute(pXmlElem, "HeroID");

            this.ProcessAttributes(pXmlElem);
        }

		
		
        private void ProcessAttributes(XmlElement pEle)
        {
            this.attributesMap = new Dictionary<Attribute, int>(20);
            // Matches XML attribute names to enum members by exact, case-sensitive name. For
            // example, Level="3" stores 3 under Attribute.Level, while level="3" is ignored.
            // Attributes with no matching member are skipped, as are members with no attribute.
            foreach (Attribute e in Enum.GetValues(typeof(Attribute)))
            {
                string strAttribute = Enum.GetName(typeof(Attribute), e);
                if (pEle.HasAttribute(strAttribute))
                {
                    this.attributesMap[e] = XmlHelper.ReadIntegerAttribute(pEle, strAttribute);
                }
            }
        }

    }
}
