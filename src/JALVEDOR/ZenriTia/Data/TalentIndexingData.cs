using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// Maps a talent id used by the server (Id) to the talent's local id (SkillId), with the
	/// weight of rolling it for a hero of each quality.
	/// </summary>
	public class TalentIndexingData
	{
		public int Id { get; protected set; }
		public int SkillId { get; protected set; }
		public int ChanceGreen { get; protected set; }
		public int ChanceBlue { get; protected set; }
		public int ChancePurple { get; protected set; }

		public void Load(XmlElement pElem)
		{
			Id = XmlHelper.ReadIntegerAttribute(pElem, "Id");
			SkillId = XmlHelper.ReadIntegerAttribute(pElem, "SkillId");
			ChanceGreen = XmlHelper.ReadIntegerAttribute(pElem, "ChanceGreen");
			ChanceBlue = XmlHelper.ReadIntegerAttribute(pElem, "ChanceBlue");
			ChancePurple = XmlHelper.ReadIntegerAttribute(pElem, "ChancePurple");
		}
	}

	public class TalentIndexingDataBag
	{
		private Dictionary<int, TalentIndexingData> talentDataMap = new Dictionary<int, TalentIndexingData>();

		/// <summary>
		/// Every entry, in file order.
		/// </summary>
		public TalentIndexingData[] TalentData { get; protected set; }

		public TalentIndexingDataBag()
		{
			TalentData = new TalentIndexingData[0];
		}

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);
			List<TalentIndexingData> lList = new List<TalentIndexingData>();
			talentDataMap = new Dictionary<int, TalentIndexingData>();
			foreach (XmlNode lNode in lDoc.DocumentElement.ChildNodes)
			{
				XmlElement lElem = lNode as XmlElement;
				if (lElem != null && lElem.Name.StartsWith("List"))
				{
					TalentIndexingData lData = new TalentIndexingData();
					lData.Load(lElem);
					lList.Add(lData);
					talentDataMap[lData.Id] = lData;
				}
			}
			TalentData = lList.ToArray();
		}

		/// <summary>
		/// Null for an unknown server id.
		/// </summary>
		public TalentIndexingData GetTalentData(int pServerTalentId)
		{
			TalentIndexingData lData;
			talentDataMap.TryGetValue(pServerTalentId, out lData);
			return lData;
		}
	}
}
