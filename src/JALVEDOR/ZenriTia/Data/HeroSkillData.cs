using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// One level of a hero skill. Skills of one hero share a Mark and differ by Level (1..N).
	/// </summary>
	public class HeroSkillData
	{
		public int Id { get; protected set; }
		public int Mark { get; protected set; }
		public int Level { get; protected set; }
		public int NameId { get; protected set; }
		public int TextId { get; protected set; }
		/// <summary>
		/// Icon name; the skill effect prefab is "uifx_" + Icon.
		/// </summary>
		public string Icon { get; protected set; }
		/// <summary>
		/// In milliseconds.
		/// </summary>
		public float CooldownTime { get; protected set; }
		/// <summary>
		/// Null when the skill has no Buffer_Type.
		/// </summary>
		public HeroSkillBufferData Buffer { get; protected set; }
		/// <summary>
		/// Null when the skill has no Action_Value.
		/// </summary>
		public HeroSkillEnhancementData Enhance { get; protected set; }

		public void Load(XmlElement pElem)
		{
			Id = XmlHelper.ReadIntegerAttribute(pElem, "Id");
			Mark = XmlHelper.ReadIntegerAttribute(pElem, "Mark");
			Level = XmlHelper.ReadIntegerAttribute(pElem, "Level");
			NameId = XmlHelper.ReadIntegerAttribute(pElem, "NameId");
			TextId = XmlHelper.ReadIntegerAttribute(pElem, "TextId");
			Icon = XmlHelper.ReadStringAttribute(pElem, "Icon");
			CooldownTime = XmlHelper.ReadFloatAttribute(pElem, "CooldownTime");
			Buffer = HeroSkillBufferData.Parse(pElem);
			Enhance = HeroSkillEnhancementData.Parse(pElem);
		}
	}

	/// <summary>
	/// The values a skill adds to its hero's action, such as the damage of a hit.
	/// </summary>
	public class HeroSkillEnhancementData
	{
		public int[] ActionValues { get; set; }

		/// <summary>
		/// Reads the comma separated Action_Value; null when it is absent.
		/// </summary>
		public static HeroSkillEnhancementData Parse(XmlElement pElem)
		{
			int[] lValues = XmlHelper.ReadIntegerArrayAttribute(pElem, "Action_Value");
			if (lValues == null)
			{
				return null;
			}
			HeroSkillEnhancementData lData = new HeroSkillEnhancementData();
			lData.ActionValues = lValues;
			return lData;
		}
	}

	public class HeroSkillDataBag
	{
		private Dictionary<int, HeroSkillData> skillDataMap = new Dictionary<int, HeroSkillData>();

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);
			skillDataMap = new Dictionary<int, HeroSkillData>();
			foreach (XmlNode lNode in lDoc.DocumentElement.ChildNodes)
			{
				XmlElement lElem = lNode as XmlElement;
				if (lElem != null && lElem.Name.StartsWith("List"))
				{
					HeroSkillData lSkill = new HeroSkillData();
					lSkill.Load(lElem);
					skillDataMap[lSkill.Id] = lSkill;
				}
			}
		}

		/// <summary>
		/// Null for an unknown id.
		/// </summary>
		public HeroSkillData GetSkillData(int pSkillId)
		{
			HeroSkillData lSkill;
			skillDataMap.TryGetValue(pSkillId, out lSkill);
			return lSkill;
		}

		/// <summary>
		/// The id of the skill with this Mark and Level, or -1 when there is none.
		/// </summary>
		public int GetSkillIDByMarkAndLevel(int pMark, int pLevel)
		{
			foreach (HeroSkillData lSkill in skillDataMap.Values)
			{
				if (lSkill.Mark == pMark && lSkill.Level == pLevel)
				{
					return lSkill.Id;
				}
			}
			return -1;
		}

		public int GetSkillLevelCountForMark(int pMark)
		{
			int lCount = 0;
			foreach (HeroSkillData lSkill in skillDataMap.Values)
			{
				if (lSkill.Mark == pMark)
				{
					lCount++;
				}
			}
			return lCount;
		}
	}
}
