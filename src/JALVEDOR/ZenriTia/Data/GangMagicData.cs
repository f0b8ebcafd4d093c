/*
 * Loads magic definitions from XML into two lookups. Each root child whose name starts with "List"
 * becomes a MagicData keyed by its SkillID. That MagicData's own "List" children become per-level
 * MagicDataItem entries, which the bag also indexes by their own SkillID. LoadConfigFromXML must
 * run after LoadFromXML, because it reads both maps to hide named attributes on the items of each
 * listed SkillID. GetAvaliableList filters the loaded definitions by BuildLevel against a level
 * the caller supplies.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Data 
{
	public class MagicDataBag
	{
		/// <summary>
		/// Keyed by each MagicData's SkillID and created only in LoadFromXML, so any lookup before
		/// that call dereferences null.
		/// </summary>
		private Dictionary<int, MagicData> magicDataMap;
		/// <summary>
		/// Flat index of every level item across all magics, keyed by the item's own SkillID; a
		/// later item with the same ID replaces the earlier one.
		/// </summary>
		private Dictionary<int, MagicDataItem> magicDataItemMap;

		public string Name { get; protected set; }

		/// <summary>
		/// Rebuilds both maps from scratch, so a second call discards everything loaded before,
		/// including attributes hidden by LoadConfigFromXML. A repeated SkillID keeps the last
		/// element.
		/// </summary>
		public void LoadFromXML(string pXmlString) {
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);

			//Get root element
			XmlElement lRoot = lDoc.DocumentElement;
			Name = XmlHelper.ReadStringAttribute(lRoot, "Name", String.Empty);

			//Iterate through XML children of the root element
			magicDataMap = new Dictionary<int, MagicData>();
			magicDataItemMap = new Dictionary<int, MagicDataItem>();
			XmlNodeList lNodes = lRoot.ChildNodes;
			foreach (XmlNode lChild in lNodes)
			{
				if (lChild is XmlElement)
				{
					XmlElement lChildElem = lChild as XmlElement;
					
					//Ignore comments and keep only elements "List..."
					if (lChildElem.Name.StartsWith("List"))
					{
						MagicData lMagicData = new MagicData();
						lMagicData.Load(lChildElem);
						magicDataMap[lMagicData.SkillID] = lMagicData;
						foreach (var lDataItem in lMagicData.Items) {
							int lDataId = lDataItem.SkillID;
							magicDataItemMap[lDataId] = lDataItem;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each child names a SkillID, and unknown IDs are skipped. For every level item of that
		/// magic, each element child's Name is parsed case-insensitively as a MagicAttribute, and
		/// an item that has that attribute gets it marked not visible. One config entry therefore
		/// hides the attribute at every level.
		/// </summary>
		public void LoadConfigFromXML(string pXmlString) {
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);

			//Get root element
			XmlElement lRoot = lDoc.DocumentElement;
		

			//Iterate through XML children of the root element
			XmlNodeList lNodes = lRoot.ChildNodes;
			foreach (XmlNode lChild in lNodes)
			{
				if (lChild is XmlElement)
				{
					XmlElement lChildElem = lChild as XmlElement;

					int lSkillID = XmlHelper.ReadIntegerAttribute(lChildElem, "SkillID");
					if (magicDataMap.ContainsKey(lSkillID)) {
						MagicData lMagicData = GetMagicData(lSkillID);
						foreach (var lDataItem in lMagicData.Items) {
							int lDataId = lDataItem.SkillID;
							if (magicDataItemMap.ContainsKey(lDataId)) {
								foreach (XmlNode lItemChild in lChildElem.ChildNodes) {
									XmlElement lItemChildElem = lItemChild as XmlElement;
									if (lItemChildElem == null) {
										continue;
									}
									string lCodeName = XmlHelper.ReadStringAttribute(lItemChildElem, "Name");
									// Enum.Parse throws ArgumentException when the name matches no
									// MagicAttribute member, which stops the rest of the config
									// from being applied.
									MagicDataItem.MagicAttribute lData = (MagicDataItem.MagicAttribute) System.Enum.Parse( typeof(MagicDataItem.MagicAttribute), lCodeName, true);
									if (lDataItem.HasAttribute(lData)) {
										lDataItem.SetVisible(lData, false);
									}
								}
							}
						}
					}
				}
			}
        }

		public MagicData GetMagicData(int pSkillID)
        {
			if (magicDataMap.ContainsKey(pSkillID))
            {
				return magicDataMap[pSkillID];
			} else
            {
				return null;
			}
		}

		public MagicDataItem GetMagicDataItem(int pSkillID)
        {
			if (magicDataItemMap.ContainsKey(pSkillID))
			{
				return magicDataItemMap[pSkillID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns SkillIDs whose BuildLevel is at most the given level; for example, level 3
		/// includes BuildLevel 0 through 3 but not 4. The order follows dictionary enumeration, not
		/// SkillID.
		/// </summary>
		public List<int> GetAvaliableList(int pBlackmarketLevel) {
		    List<int> lList = new List<int>();
		    foreach (KeyValuePair<int, MagicData> keyPair in magicDataMap) {
		        if (keyPair.Value.BuildLevel <= pBlackmarketLevel) {
		            lList.Add(keyPair.Key);
		        }
		    }
		    return lList;
		}
	}

	public class MagicData
	{
		/// <summary>
		/// Indexed by item Level minus one and exposed as-is through Items.
		/// </summary>
		private MagicDataItem[] magicDataItemArray;

		public int SkillID { get; protected set; }
		public int BuildLevel { get; protected set; }
		public string ImageIcon { get; protected set; }
		public string FullImage { get; protected set; }
		public string AssetName { get; protected set; }
		public int[] Display { get; protected set; }
		public int Coexist { get; protected set; }
		public int SoundID { get; protected set; }
		public int BroadcastID { get; protected set; }
		public bool IsGangMagic { get; protected set; }

		public MagicDataItem[] Items {
			get {
				return magicDataItemArray;
			}
		}

		public void Load(XmlElement pXmlElem) {
			SkillID = XmlHelper.ReadIntegerAttribute(pXmlElem, "SkillID", 0);
			BuildLevel = XmlHelper.ReadIntegerAttribute(pXmlElem, "BuildLevel", 0);
			ImageIcon = XmlHelper.ReadStringAttribute(pXmlElem, "ImageIcon", string.Empty);
			FullImage = XmlHelper.ReadStringAttribute(pXmlElem, "FullImage", string.Empty);
			AssetName = XmlHelper.ReadStringAttribute(pXmlElem, "AssetName");
			Display = XmlHelper.ReadIntegerArrayAttribute(pXmlElem, "Display");
			Coexist = XmlHelper.ReadIntegerAttribute(pXmlElem, "Coexist", 0);
			SoundID = XmlHelper.ReadIntegerAttribute(pXmlElem, "SoundID", 0);
			BroadcastID = XmlHelper.ReadIntegerAttribute(pXmlElem, "BroadcastID", 0);
			IsGangMagic = XmlHelper.ReadBooleanAttribute(pXmlElem, "IsGangMagic", false);

			//Iterate through XML children of the root element
			XmlNodeList lNodes = pXmlElem.ChildNodes;
			// The array size is the number of child elements whose name starts with "List", so
			// item levels must run from 1 to that count.
			int lCount = XmlHelper.CountChildElements(pXmlElem, "List", XmlHelper.NameComparison.StartsWith);
			magicDataItemArray = new MagicDataItem[lCount];
			foreach (XmlNode lChild in lNodes)
			{
				if (lChild is XmlElement)
				{
					XmlElement lChildElem = lChild as XmlElement;

					//Ignore comments and keep only elements "List..."
					if (lChildElem.Name.StartsWith("List"))
					{
						MagicDataItem magicDataItem = new MagicDataItem();
						magicDataItem.Load(lChildElem);
						int lLevel = magicDataItem.GetAttribute<int>(MagicDataItem.MagicAttribute.Level);
						// Level 2 lands in slot 1, and a level of 0 or above the child count
						// throws IndexOutOfRangeException. If two items share a level, the later
						// one stays and one other slot remains null.
						magicDataItemArray[lLevel - 1] = magicDataItem;
						magicDataItem.DebugPrint();
					}
				}
			}
		}

		/// <summary>
		/// Takes a 1-based level, matching how Load placed the items; a level outside 1 to
		/// Items.Length throws.
		/// </summary>
		public MagicDataItem GetItemByLevel(int pLevel)
        {
			return magicDataItemArray[pLevel - 1];
        }
	}
}
