/*
 * Parses one XML document of gang tables into three lookup collections plus a gang creation price.
 * LoadFromXML reads CreateMoney from the root, replaces all three collections with new ones, then
 * walks each List group and uses its KindID to turn every List item into a level, flag level or
 * flag icon record. Levels are keyed by Level, while flag levels and icons are keyed by ID.
 * Lookups return null when nothing matches, and the flag table can also be scanned by MagicID.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// Gang (guild) tables. The root carries CreateMoney; its List children are routed by KindID:
	/// 0 gang levels, 1 gang flag levels, 2 flag icons, each holding List items.
	/// </summary>
	public class GangDataBag
	{
		/// <summary>
		/// One gang level row. GangLevelsData keys it by Level, not by ID, so two rows with
		/// different IDs but the same Level collide.
		/// </summary>
		public class GangLevelData
		{
			public int ID { get; set; }
			public int Level { get; set; }
			public int NameID { get; set; }
			public int TextID { get; set; }
			public string ImageIcon { get; set; }
			public int LeaguerNum { get; set; }
			public int UpgradeMoney { get; set; }
			public int CostMoney { get; set; }
			public int SkillID { get; set; }
			public int FrontID { get; set; }
		}

		/// <summary>
		/// One level of one flag. Rows that share a MagicID are the levels of the same flag and are
		/// told apart by Level, while the table itself is keyed by ID.
		/// </summary>
		public class GangFlagLevelData
		{
			public int ID { get; set; }
			public int MagicID { get; set; }
			public int Level { get; set; }
			public int NameID { get; set; }
			public int TextID { get; set; }
			public string ImageIcon { get; set; }
			public int CostMoney { get; set; }
			public int Buy_PersonalMoney { get; set; }
			public int UpgradeMoney { get; set; }
			public int SkillID { get; set; }
			public int FrontID { get; set; }
		}

		/// <summary>
		/// One selectable flag icon, keyed by ID in GangFlagIconsData.
		/// </summary>
		public class GangFlagIconData
		{
			public int ID { get; set; }
			public string ImageIcon { get; set; }
			public int Cash { get; set; }
		}

		public class GangLevelsData
		{
			/// <summary>
			/// Keyed by Level, so adding a second row with the same Level replaces the first, and
			/// GetLevelCount counts distinct levels.
			/// </summary>
			private Dictionary<int, GangLevelData> levelDataMap = new Dictionary<int, GangLevelData>();

			public void Add(GangLevelData pData)
			{
				levelDataMap[pData.Level] = pData;
			}

			/// <summary>
			/// Null for an unknown level.
			/// </summary>
			public GangLevelData GetLevelDataByLevel(int pLevel)
			{
				GangLevelData lData;
				// On a miss, TryGetValue leaves lData at its default of null, and that null is
				// what the method returns.
				levelDataMap.TryGetValue(pLevel, out lData);
				return lData;
			}

			/// <summary>
			/// Counts distinct Level keys, so with levels 1, 2 and 5 it returns 3. It does not give
			/// the highest level.
			/// </summary>
			public int GetLevelCount()
			{
				return levelDataMap.Count;
			}
		}

		/// <summary>
		/// Holds flag levels keyed by ID. The map is public, and LoadFromXML writes into it
		/// directly because this class has no Add method.
		/// </summary>
		public class GangFlagsData
		{
			/// <summary>
			/// Every flag level by ID.
			/// </summary>
			public Dictionary<int, GangFlagLevelData> flagDataMap = new Dictionary<int, GangFlagLevelData>();

			public GangFlagLevelData GetFlagDataByID(int pId)
			{
				GangFlagLevelData lData;
				flagDataMap.TryGetValue(pId, out lData);
				return lData;
			}

			/// <summary>
			/// Null when the flag has no such level.
			/// </summary>
			public GangFlagLevelData GetFlagDataByMagicIDandLevel(int pMagicId, int pLevel)
			{
				// Scans every row and returns the first one found with both the MagicID and the
				// Level, so each call costs time proportional to the table size.
				foreach (GangFlagLevelData lData in flagDataMap.Values)
				{
					if (lData.MagicID == pMagicId && lData.Level == pLevel)
					{
						return lData;
					}
				}
				return null;
			}

			/// <summary>
			/// Counts the rows with this MagicID, which is the number of levels that flag has; an
			/// unknown flag gives 0.
			/// </summary>
			public int GetFlagLevelCount(int pMagicId)
			{
				int lCount = 0;
				foreach (GangFlagLevelData lData in flagDataMap.Values)
				{
					if (lData.MagicID == pMagicId)
					{
						lCount++;
					}
				}
				return lCount;
			}
		}

		public class GangFlagIconsData
		{
			private Dictionary<int, GangFlagIconData> iconDataMap = new Dictionary<int, GangFlagIconData>();

			public void Add(GangFlagIconData pData)
			{
				// Keyed by ID, so a repeated ID replaces the earlier icon.
				iconDataMap[pData.ID] = pData;
			}

			public GangFlagIconData GetFlagIconDataByID(int pId)
			{
				GangFlagIconData lData;
				iconDataMap.TryGetValue(pId, out lData);
				return lData;
			}
		}

		public int CreateMoney { get; protected set; }
		public GangLevelsData LevelsData { get; protected set; }
		public GangFlagsData FlagsData { get; protected set; }
		public GangFlagIconsData FlagIconsData { get; protected set; }

		/// <summary>
		/// Starts with empty collections so the getters can be used before any load; lookups then
		/// return null and counts return 0.
		/// </summary>
		public GangDataBag()
		{
			LevelsData = new GangLevelsData();
			FlagsData = new GangFlagsData();
			FlagIconsData = new GangFlagIconsData();
		}

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			// LoadXml throws XmlException on malformed text before any property is touched, so in
			// that case the previously loaded tables stay in place.
			lDoc.LoadXml(pXmlString);
			XmlElement lRoot = lDoc.DocumentElement;
			CreateMoney = XmlHelper.ReadIntegerAttribute(lRoot, "CreateMoney");
			// New collections replace the old ones instead of being cleared. A caller still
			// holding an earlier LevelsData, FlagsData or FlagIconsData keeps the old tables,
			// while the bag exposes the new ones.
			LevelsData = new GangLevelsData();
			FlagsData = new GangFlagsData();
			FlagIconsData = new GangFlagIconsData();
			// Only element children named List count as groups; whitespace, comments and other
			// elements are skipped, and the same filter is applied to items below.
			foreach (XmlNode lKindNode in lRoot.ChildNodes)
			{
				XmlElement lKind = lKindNode as XmlElement;
				if (lKind == null || lKind.Name != "List")
				{
					continue;
				}
				// KindID is read once per group and decides the record type of every item in that
				// group.
				int lKindId = XmlHelper.ReadIntegerAttribute(lKind, "KindID");
				foreach (XmlNode lItemNode in lKind.ChildNodes)
				{
					XmlElement lItem = lItemNode as XmlElement;
					if (lItem == null || lItem.Name != "List")
					{
						continue;
					}
					// A KindID other than 0, 1 or 2 matches no case, so that group's items are
					// read past and not stored.
					switch (lKindId)
					{
						case 0:
							GangLevelData lLevel = new GangLevelData();
							lLevel.ID = XmlHelper.ReadIntegerAttribute(lItem, "ID");
							lLevel.Level = XmlHelper.ReadIntegerAttribute(lItem, "Level");
							lLevel.NameID = XmlHelper.ReadIntegerAttribute(lItem, "NameID");
							lLevel.TextID = XmlHelper.ReadIntegerAttribute(lItem, "TextID");
							lLevel.ImageIcon = XmlHelper.ReadStringAttribute(lItem, "ImageIcon");
							lLevel.LeaguerNum = XmlHelper.ReadIntegerAttribute(lItem, "LeaguerNum");
							lLevel.UpgradeMoney = XmlHelper.ReadIntegerAttribute(lItem, "UpgradeMoney");
							lLevel.CostMoney = XmlHelper.ReadIntegerAttribute(lItem, "CostMoney");
							lLevel.SkillID = XmlHelper.ReadIntegerAttribute(lItem, "SkillID");
							lLevel.FrontID = XmlHelper.ReadIntegerAttribute(lItem, "FrontID");
							// Stored under its Level, so a later item with the same Level wins.
							LevelsData.Add(lLevel);
							break;
						case 1:
							GangFlagLevelData lFlag = new GangFlagLevelData();
							lFlag.ID = XmlHelper.ReadIntegerAttribute(lItem, "ID");
							lFlag.MagicID = XmlHelper.ReadIntegerAttribute(lItem, "MagicID");
							lFlag.Level = XmlHelper.ReadIntegerAttribute(lItem, "Level");
							lFlag.NameID = XmlHelper.ReadIntegerAttribute(lItem, "NameID");
							lFlag.TextID = XmlHelper.ReadIntegerAttribute(lItem, "TextID");
							lFlag.ImageIcon = XmlHelper.ReadStringAttribute(lItem, "ImageIcon");
							lFlag.CostMoney = XmlHelper.ReadIntegerAttribute(lItem, "CostMoney");
							lFlag.Buy_PersonalMoney = XmlHelper.ReadIntegerAttribute(lItem, "Buy_PersonalMoney");
							lFlag.UpgradeMoney = XmlHelper.ReadIntegerAttribute(lItem, "UpgradeMoney");
							lFlag.SkillID = XmlHelper.ReadIntegerAttribute(lItem, "SkillID");
							lFlag.FrontID = XmlHelper.ReadIntegerAttribute(lItem, "FrontID");
							// Written straight into the public map under ID; a repeated ID keeps
							// the last item.
							FlagsData.flagDataMap[lFlag.ID] = lFlag;
							break;
						case 2:
							GangFlagIconData lIcon = new GangFlagIconData();
							lIcon.ID = XmlHelper.ReadIntegerAttribute(lItem, "ID");
							lIcon.ImageIcon = XmlHelper.ReadStringAttribute(lItem, "ImageIcon");
							lIcon.Cash = XmlHelper.ReadIntegerAttribute(lItem, "Cash");
							FlagIconsData.Add(lIcon);
							break;
					}
				}
			}
		}
	}
}
