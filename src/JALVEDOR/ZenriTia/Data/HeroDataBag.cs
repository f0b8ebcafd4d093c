/*
 * Parses hero-related XML into read-only records: the buff and timed-damage blocks of a skill,
 * skill level thresholds, and talents. The two Parse methods return null when their key attribute
 * is absent, so null means the element carries no such block. HeroSkillLevelsDataBag keys level
 * rows by their parsed Level. Its static helpers convert experience into a level and back, and
 * they read the bag held by GameData.Instance. HeroTalentDataBag builds one talent subclass per
 * Talent_Type, then indexes it by Id and in five-slot arrays grouped by Mark. Subclass Load
 * methods call base.Load first and then read their own attributes, and some of them overwrite
 * TriggerMoment.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Data
{

	public class HeroSkillBufferData
	{
		public enum BufferType
		{
			ReceivedDamage = 0,
			AttackSpeed = 1,
			MoveSpeed = 2,
			AttackPower = 3,
			Coma = 4,
		}

		public HeroSkillTargetType TargetType { get; protected set; }
		public HeroSkillTargetSelection TargetSelection { get; protected set; }
		public int TargetCount { get; protected set; }
		
		public int Range { get; protected set; }
		public int SecondaryRange { get; protected set; }

		public BufferType[] Type { get; protected set; }
		public int Value { get; protected set; }
		public int Duration { get; protected set; }


        /// <summary>
        /// Returns null unless the element has a Buffer_Type attribute. A missing or negative
        /// Buffer_Range becomes 10000, while Buffer_Target_Selection and Buffer_Range_Secondary
        /// default to -1 and are kept as read.
        /// </summary>
        public static HeroSkillBufferData Parse(XmlElement pElem)
        {
			HeroSkillBufferData lBufferData = null;
			
			if (pElem.HasAttribute("Buffer_Type"))
            {
				lBufferData = new HeroSkillBufferData();

				lBufferData.TargetType = (HeroSkillTargetType)XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Target_Type", 0);
				lBufferData.TargetSelection = (HeroSkillTargetSelection)XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Target_Selection", -1);
				lBufferData.TargetCount = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Target_Count", 1);

				lBufferData.Range = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Range", -1);
				lBufferData.SecondaryRange = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Range_Secondary", -1);
				
				lBufferData.Value = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Value", 0);
				lBufferData.Duration = XmlHelper.ReadIntegerAttribute(pElem, "Buffer_Time");

				if (lBufferData.Range < 0)
				{
					lBufferData.Range = 10000;
				}

				// Buffer_Type holds a list of integers, and each one is cast to BufferType without
				// a range check, so a number outside the enum survives as an unnamed value.
				int[] lTypeIndices = XmlHelper.ReadIntegerArrayAttribute(pElem, "Buffer_Type");
				lBufferData.Type = new BufferType[lTypeIndices.Length];
				for (int i = 0; i < lTypeIndices.Length; i++)
				{
					lBufferData.Type[i] = (HeroSkillBufferData.BufferType)lTypeIndices[i];
				}

				bool lCustomBehaviour = XmlHelper.ReadBooleanAttribute(pElem, "Custom_Behaviour", false);
                if (lCustomBehaviour)
                {
					return lBufferData;
                }
			}
			
			return lBufferData;
		}

        /// <summary>
        /// True when every entry agrees with pCheckAttacking under IsAttackingType for the same
        /// value, and true for an empty array. For example, [AttackSpeed, MoveSpeed] with value -10
        /// passes a check for attacking types.
        /// </summary>
        static bool AreAllTypesConsistent(bool pCheckAttacking, BufferType[] pArray, int pValue) 
		{
            bool lConsistent = true;

            foreach (BufferType lType in pArray) {
                if (IsAttackingType(lType, pValue) != pCheckAttacking) {
					lConsistent = false;
					break;
				}
			}

			return lConsistent;
		}

		/// <summary>
		/// Three cases count as attacking: ReceivedDamage with a positive value, AttackSpeed or
		/// MoveSpeed with a negative value, and Coma at any value. AttackPower and any unnamed type
		/// return false. For example, MoveSpeed with -20 is attacking, and with 20 it is not.
		/// </summary>
		public static bool IsAttackingType(BufferType pType, int pValue)
        {
			bool lReturnValue = false;
			
			switch (pType)
			{
			case BufferType.ReceivedDamage:
				lReturnValue = pValue > 0;
				break;
			case BufferType.AttackSpeed:
			case BufferType.MoveSpeed:
				lReturnValue = pValue < 0;;
				break;
			case BufferType.Coma:
				lReturnValue = true;
				break;
			}
			
			return lReturnValue;
		}
		
        public override string ToString()
        {
            String s = "HeroSkillBufferData = { ";
            s += "[ TargetType = " + TargetType + " ], ";
            s += "[ TargetSelection = " + TargetSelection + " ], ";
            s += "[ TargetCount = " + TargetCount + " ], ";
            s += "[ Range = " + Range + " ], ";
            s += "[ Type = " + BufferTypeArrayToString() + " ], ";
            s += "[ Duration = " + Duration + " ], ";
            s += "[ Value = " + Value + " ] }";
			return s;
        }

		/// <summary>
		/// Joins the types as "(Coma, MoveSpeed)". The trailing ", " is cut only when at least one
		/// type was added, so an empty array gives "()"; Type must already be set, as Parse does.
		/// </summary>
		public string BufferTypeArrayToString()
		{
			string lTypeString = "(";
			foreach (BufferType lType in Type)
			{
				lTypeString += (lType + ", ");
			}
			if (lTypeString.Length > 1)
			{
				lTypeString = lTypeString.Substring(0, lTypeString.Length-2);
			}
			lTypeString += ")";
			return lTypeString;
		}
	}

	public class HeroSkillTimedDamageData
	{
		public HeroSkillTargetType TargetType { get; protected set; }
		public HeroSkillTargetSelection TargetSelection { get; protected set; }
		public int TargetCount { get; protected set; }
		
		public int Range { get; protected set; }
		public int SecondaryRange { get; protected set; }

		public int FixedValue { get; protected set; }
		public int Value { get; protected set; }
		/// <summary>
		/// Unlike the other fields, these two have public setters, so code outside Parse can change
		/// the schedule after loading.
		/// </summary>
		public int Interval { get; set; }
		public int RepeatCount { get; set; }


        /// <summary>
        /// Works like the buff parser: it returns null unless Magic_Value is present, and a missing
        /// or negative Magic_Range becomes 10000.
        /// </summary>
        public static HeroSkillTimedDamageData Parse(XmlElement pElem)
        {
			HeroSkillTimedDamageData lTimedDmgData = null
;			
			if (pElem.HasAttribute("Magic_Value"))
            {
				lTimedDmgData = new HeroSkillTimedDamageData();

				lTimedDmgData.TargetType = (HeroSkillTargetType)XmlHelper.ReadIntegerAttribute(pElem, "Magic_Target_Type", 0);
				lTimedDmgData.TargetSelection = (HeroSkillTargetSelection)XmlHelper.ReadIntegerAttribute(pElem, "Magic_Target_Selection", -1);
				lTimedDmgData.TargetCount = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Target_Count", 1);

				lTimedDmgData.Range = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Range", -1);
				lTimedDmgData.SecondaryRange = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Range_Secondary", -1);
				
				lTimedDmgData.Value = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Value");
				lTimedDmgData.FixedValue = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Fixed_Value");
				lTimedDmgData.Interval = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Interval");
				lTimedDmgData.RepeatCount = XmlHelper.ReadIntegerAttribute(pElem, "Magic_Count");

				if (lTimedDmgData.Range < 0)
				{
					lTimedDmgData.Range = 10000;
				}
			}
			return lTimedDmgData;
		}
		
        public override string ToString()
        {
            String s = "HeroSkillTimedDamageData = { ";
            s += "[ TargetType = " + TargetType + " ], ";
            s += "[ TargetSelection = " + TargetSelection + " ], ";
            s += "[ TargetCount = " + TargetCount + " ], ";
            s += "[ Range = " + Range + " ], ";
            s += "[ RepeatCount = " + RepeatCount + " ], ";
            s += "[ Interval = " + Interval + " ], ";
            s += "[ FixedValue = " + FixedValue + " ], ";
            s += "[ Value = " + Value + " ] }";
			return s;
        }
    }

	/// <summary>
	/// Dataset bag for hero skill levels
	/// </summary>
	public class HeroSkillLevelsDataBag
	{
		/// <summary>
		/// Keyed by each row's parsed Level. The static helpers expect keys 1 through Count with no
		/// gaps, because a missing key returns null and the following .Exp access throws.
		/// </summary>
		private Dictionary<int, HeroSkillLevelsData> heroSkillLevelsDataMap;

		public string Name { get; protected set; }
		/// <summary>
		/// These multipliers scale the base Exp thresholds for blue and purple heroes; green heroes
		/// use the base value unchanged.
		/// </summary>
		public float QualityBlue { get; protected set; }
		public float QualityPurple { get; protected set; }

		public HeroSkillLevelsDataBag()
		{

		}

		public int GetHeroSkillLevelsCount()
		{
			return heroSkillLevelsDataMap.Count;
		}

		/// <summary>
		/// Despite the parameter name, the key is a skill level rather than a list position;
		/// returns null for a level that was not loaded.
		/// </summary>
		public HeroSkillLevelsData GetSkillLevelsDataByIndex(int nIndexID)
		{
			if (heroSkillLevelsDataMap.ContainsKey(nIndexID))
            {
				return heroSkillLevelsDataMap[nIndexID];
			}
			return null;
		}
		//return skill bind_exp
		public int GetBindExp(int pSkillLevel)
        {
			// Throws NullReferenceException for a level that was not loaded, because the lookup's
			// null result is dereferenced.
			return GetSkillLevelsDataByIndex(pSkillLevel).BindExp;
		}

		/// <summary>
		/// Replaces the level map on each call. Only root children whose name starts with "List"
		/// are read, and a repeated level keeps the last row.
		/// </summary>
		public void LoadFromXML(String pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);

			//Get root element
			XmlElement lRoot = lDoc.DocumentElement;
			Name = XmlHelper.ReadStringAttribute(lRoot, "Name", String.Empty);
			QualityBlue = XmlHelper.ReadFloatAttribute(lRoot, "Quality_Blue");
			QualityPurple = XmlHelper.ReadFloatAttribute(lRoot, "Quality_Purple");

			//Iterate through XML children of the root element
			heroSkillLevelsDataMap = new Dictionary<int, HeroSkillLevelsData>();
			XmlNodeList lNodes = lRoot.ChildNodes;
			foreach (XmlNode lChild in lNodes)
			{
				
				if (lChild is XmlElement)
				{
					XmlElement lChildElem = lChild as XmlElement;
					
					//Ignore comments and keep only elements "List..."
					if (lChildElem.Name.StartsWith("List"))
					{
						HeroSkillLevelsData lHeroSkillLevelsBuff = new HeroSkillLevelsData();
						lHeroSkillLevelsBuff.Load(lChildElem);
						heroSkillLevelsDataMap[lHeroSkillLevelsBuff.Level] = lHeroSkillLevelsBuff;
					}
				}
			}

		}
		//according to skillexp get hero skill level
		public static int GetSkillLevel(int nExp, HeroQuality pQuality)
		{
			// Starts at 1 and adds one for each row from 1 through Count whose threshold nExp
			// reaches. The threshold is the row's Exp scaled by quality and truncated to int.
			// Every row is checked, not only until the first miss. For example, green thresholds
			// 100, 300 and 600 with nExp 350 meet rows 1 and 2 but not row 3, giving level 3.
			int nSkillLevel = 1;
			HeroSkillLevelsDataBag bag = GameData.Instance.HeroSkillLevelsData;
			for (int i = 1; i <= GameData.Instance.HeroSkillLevelsData.GetHeroSkillLevelsCount(); i++)
            {
				int nSkExp = 0;
				if (pQuality == HeroQuality.Green)
				{
					nSkExp = bag.GetSkillLevelsDataByIndex(i).Exp;
				}
				else if (pQuality == HeroQuality.Blue)
				{
					// For example, QualityBlue 1.5 and Exp 100 give 150. The cast drops any
					// fraction, so 1.25 × 101 = 126.25 becomes 126.
					nSkExp = (int)(bag.QualityBlue * bag.GetSkillLevelsDataByIndex(i).Exp);
				}
				else if (pQuality == HeroQuality.Purple)
				{
					nSkExp = (int)(bag.QualityPurple * bag.GetSkillLevelsDataByIndex(i).Exp);
				}
				// A zero threshold ends the scan. Any quality other than Green, Blue or Purple
				// leaves it 0, so those heroes always stay at level 1.
				if (nSkExp == 0)
				{
					break;
				}
				if (nExp >= nSkExp)
				{
					nSkillLevel = nSkillLevel + 1;
				}

			}
			return nSkillLevel;
		}
		//according to hero skill level and quality, return skill exp
		public static int GetSkillExpForSkillLevel(int pSkillLevel, HeroQuality pQuality)
        {
			// Returns the experience needed to reach pSkillLevel by reading row pSkillLevel - 1,
			// which mirrors GetSkillLevel, where meeting row i raises the level to i + 1. Level 1
			// or lower needs 0. For example, level 3 for a purple hero with QualityPurple 2 and
			// row 2 Exp 300 needs 600.
			int nSkillIndex = pSkillLevel - 1;
			HeroSkillLevelsDataBag bag = GameData.Instance.HeroSkillLevelsData;
			int nExp = 0;

			if (nSkillIndex > 0)
            {
				if (pQuality == HeroQuality.Green)
				{
					nExp = bag.GetSkillLevelsDataByIndex(nSkillIndex).Exp;
				}
				else if (pQuality == HeroQuality.Blue)
				{
					nExp = (int) (bag.QualityBlue * bag.GetSkillLevelsDataByIndex(nSkillIndex).Exp);
				}
				else if (pQuality == HeroQuality.Purple)
				{
					nExp = (int)(bag.QualityPurple * bag.GetSkillLevelsDataByIndex(nSkillIndex).Exp);
				}
			}

			return nExp;
		}
	}


	/// <summary>
	/// Dataset for a hero skill level
	/// </summary>
	public class HeroSkillLevelsData
	{
		public int Level { get; protected set; }
		public int Exp { get; protected set; }
		public int BindExp { get; protected set; }
		public String Comments { get; protected set; }

		public virtual void Load(XmlElement pXmlElem)
        {
			//loading Level
			String lActionType = XmlHelper.ReadStringAttribute(pXmlElem, "Level");
			// Level is stored as text: the first two characters are dropped and the rest is
			// parsed, so "Lv7" becomes 7. A value shorter than two characters throws
			// ArgumentOutOfRangeException, and a non-numeric remainder makes Int32.Parse throw
			// FormatException.
			lActionType = lActionType.Substring(2);
			Level = Int32.Parse(lActionType);

			BindExp = XmlHelper.ReadIntegerAttribute(pXmlElem, "BindExp");
			Exp = XmlHelper.ReadIntegerAttribute(pXmlElem, "Exp");
			Comments = XmlHelper.ReadStringAttribute(pXmlElem, "Comments");

		}
    }

	public class HeroTalentDataBag
	{
		/// <summary>
		/// Holds every talent by Id; a repeated Id keeps the last one read.
		/// </summary>
		Dictionary<int, HeroTalentData> talentDataMap;
		/// <summary>
		/// Groups talents by Mark, each group being a five-slot array indexed by Level minus one.
		/// </summary>
		Dictionary<int, HeroTalentData[]> talentMarkListMap;

		/// <summary>
		/// Rebuilds both maps on each call. Each root child whose name starts with "List" is turned
		/// into a subclass instance and stored in both maps.
		/// </summary>
		public void LoadFromXML(String pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);

			//Get root element
			XmlElement lRoot = lDoc.DocumentElement;

			//Iterate through XML children of the root element
			talentDataMap = new Dictionary<int, HeroTalentData>();
			talentMarkListMap = new Dictionary<int, HeroTalentData[]>();
			XmlNodeList lNodes = lRoot.ChildNodes;
			foreach (XmlNode lChild in lNodes)
			{
				if (lChild is XmlElement)
				{
					XmlElement lChildElem = lChild as XmlElement;
					
					//Ignore comments and keep only elements "List..."
					if (lChildElem.Name.StartsWith("List"))
					{
						HeroTalentData lTalentData = ReadHeroTalentData(lChildElem);
						StoreHeroTalent(lTalentData);
					}
				}
			}
		}

		//Retrieve the Talent from the db using the server-Id
		public HeroTalentData GetHeroTalentDataByIdFromServer(int pServerTalentId)
		{
			// Server talent IDs differ from local ones. The indexing table maps the server ID to a
			// local SkillId, which is then looked up in talentDataMap, and null comes back if
			// either step finds nothing.
			TalentIndexingData lindexedData = GameData.Instance.TalentIndexingData.GetTalentData(pServerTalentId);
			HeroTalentData lTalentData = null;

			if (lindexedData != null)
			{
				//tempTalentId that is retrieved from local db via the SKillId
				int lTempTalentId = lindexedData.SkillId;
				lTalentData = GetTalentData(lTempTalentId);
			}

			return lTalentData;
		}
		
		HeroTalentData ReadHeroTalentData(XmlElement pElement)
        {
			
			// Talent_Type is read here to pick the subclass and read again by HeroTalentData.Load
			// to set Type. Any type not listed below leaves lTalentData null, so the Load call
			// throws NullReferenceException. RoleModel and OriginalGangsta share
			// RegularTalentData.
			HeroTalentType lTalentType = (HeroTalentType)XmlHelper.ReadIntegerAttribute(pElement, "Talent_Type", -1);
			HeroTalentData lTalentData = null;
			switch (lTalentType)
			{
				case HeroTalentType.Revive:
					lTalentData = new ReviveTalentData();
					break;
				case HeroTalentType.AttributeChange:
					lTalentData = new AttributeChangeTalentData();
					break;
				case HeroTalentType.Buffer:
					lTalentData = new BufferTalentData();
					break;
				case HeroTalentType.CauseDamage:
					lTalentData = new CauseDamageTalentData();
					break;
				case HeroTalentType.DamageAbsorption:
					lTalentData = new DamageAbsorptionTalentData();
					break;
				case HeroTalentType.InflictedDamageEnhancement:
					lTalentData = new InflictedDamageModifierTalentData();
					break;
				case HeroTalentType.RoleModel:
				case HeroTalentType.OriginalGangsta:
					lTalentData = new RegularTalentData();
					break;
			}

			lTalentData.Load(pElement);
			return lTalentData;
		}

		void StoreHeroTalent(HeroTalentData pTalentData)
		{
			talentDataMap[pTalentData.Id] = pTalentData;

			HeroTalentData[] lMarkList = null;
			if (talentMarkListMap.ContainsKey(pTalentData.Mark))
			{
				lMarkList = talentMarkListMap[pTalentData.Mark];
			}
			else
			{
				// Five slots cap the storable Level at 5. A Level outside 1 to 5 throws
				// IndexOutOfRangeException after the talent has already been added to
				// talentDataMap.
				lMarkList = new HeroTalentData[5];
				talentMarkListMap[pTalentData.Mark] = lMarkList;
			}

			//-1: Level starts at 1 while we use arrays here, which start at index 0.
			lMarkList[pTalentData.Level-1] = pTalentData;
		}
		
		public HeroTalentData GetTalentData(int pId)
		{
			if (talentDataMap.ContainsKey(pId))
			{	
				return talentDataMap[pId];
			}
			return null;
		}
	}

	public class HeroTalentData
	{
		public int Id { get; protected set; }
		public String Name { get; protected set; }
		public int NameId { get; protected set; }
		public int TextId { get; protected set; }
		public int Mark { get; protected set; }
		public int Level { get; protected set; }
		public String Icon { get; protected set; }
		public HeroTalentType Type { get; protected set; } 
		public int Chance {get; protected set; }
		public HeroTalentTrigger TriggerMoment {get; protected set; }
		public int Count { get; protected set; }  
		public String SpecialEffectId { get; protected set; }
		public String SoundEffectId { get; protected set; }

		/// <summary>
		/// Missing attributes take these defaults: Id 0, Chance 100, Count int.MaxValue, and -1 for
		/// both Moment and Talent_Type. Subclasses call this first, so any field they set
		/// afterwards, such as TriggerMoment, replaces the value read from the XML.
		/// </summary>
		public virtual void Load(XmlElement pXmlElem)
        {
			Id = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id", 0);
			Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name", String.Empty);
			NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId");
			TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
			Mark = XmlHelper.ReadIntegerAttribute(pXmlElem, "Mark");
			Level = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lvl");
			Icon = XmlHelper.ReadStringAttribute(pXmlElem, "Icon");
			Type = (HeroTalentType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Talent_Type", -1);
			Chance = XmlHelper.ReadIntegerAttribute(pXmlElem, "Chance", 100);
			SpecialEffectId = XmlHelper.ReadStringAttribute(pXmlElem, "Special_Effect", String.Empty);
			SoundEffectId = XmlHelper.ReadStringAttribute(pXmlElem, "Sound_Effect", String.Empty);
			TriggerMoment = (HeroTalentTrigger)XmlHelper.ReadIntegerAttribute(pXmlElem, "Moment", -1);
			Count = XmlHelper.ReadIntegerAttribute(pXmlElem, "Count", int.MaxValue);
		}

		public void DebugPrint()
		{
			var lBuilder = new System.Text.StringBuilder();
			lBuilder.Append("{ ");
			lBuilder.Append("[ Id = " + Id + " ], ");
			lBuilder.Append("[ Name = " + Name + " ], ");
			lBuilder.Append("[ NameId = " + NameId + " ], ");
			lBuilder.Append("[ TextId = " + TextId + " ], ");
			lBuilder.Append("[ Mark = " + Mark + " ], ");
			lBuilder.Append("[ Lvl = " + Level + " ]");   
			lBuilder.Append("[ Icon = " + Icon + " ], ");
			lBuilder.Append("[ Type = " + Type.ToString() + " ], ");
			lBuilder.Append("[ Chance = " + Chance + " ]");  
			lBuilder.Append("[ TriggerMoment = " + TriggerMoment.ToString() + " ]");  
			lBuilder.Append("[ Count = " + Count + " ]");  
			lBuilder.Append("}");
		}
	}

	public class ReviveTalentData : HeroTalentData
	{
		public int RevivalHP { get; protected set; }
		
		public override void Load(XmlElement pXmlElem)
        {
			base.Load(pXmlElem);

			// Set after base.Load so it overrides any Moment attribute; revive talents always
			// trigger on Dying.
			TriggerMoment = HeroTalentTrigger.Dying;
			RevivalHP = XmlHelper.ReadIntegerAttribute(pXmlElem, "Revival_HP");
		}
	}

	public class BufferTalentData : HeroTalentData
	{
		public HeroSkillBufferData.BufferType BufferType { get; protected set; }
		public int Value { get; protected set; }
		public int Duration { get; protected set; }
		public HeroTalentTarget Target { get; protected set; }

		public override void Load(XmlElement pXmlElem) {
			base.Load(pXmlElem);

			Value = XmlHelper.ReadIntegerAttribute(pXmlElem, "Value", 0);
			// A missing Duration reads as -1 and a missing Target as 0. Buffer_Type here is a
			// single value, unlike the list in HeroSkillBufferData.
			Duration = XmlHelper.ReadIntegerAttribute(pXmlElem, "Duration", -1);
			Target = (HeroTalentTarget)XmlHelper.ReadIntegerAttribute(pXmlElem, "Target", 0);
			BufferType = (HeroSkillBufferData.BufferType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Buffer_Type");
		}
	}

	public class AttributeChangeTalentData : HeroTalentData
	{
		public enum AttributeType
		{
			Energy = 0,
			MaxHealth = 1,
			Health = 2,
		}

		public AttributeType Attribute { get; protected set; }
		public int FixedValue { get; protected set; }
		public int Value { get; protected set; }
		public HeroTalentTarget Target { get; protected set; }
		
		public override void Load(XmlElement pXmlElem) 
		{
			base.Load(pXmlElem);

				FixedValue = XmlHelper.ReadIntegerAttribute(pXmlElem, "FixedValue", 0);
				Value = XmlHelper.ReadIntegerAttribute(pXmlElem, "Value", 0);
				Attribute = (AttributeType)XmlHelper.ReadIntegerAttribute(pXmlElem, "Attr_Change");
			
			Target = (HeroTalentTarget)XmlHelper.ReadIntegerAttribute(pXmlElem, "Target", 0);
		}

		/// <summary>
		/// Each of the three attributes counts as attacking only with a negative value, for example
		/// Health with -50. Zero, positive values and unnamed attribute values return false.
		/// </summary>
		static bool IsAttackingTalent(AttributeType pType, int pValue)
        {
			bool lReturnValue = false;
			
			switch (pType)
			{
				case AttributeType.Energy:
				case AttributeType.MaxHealth:
				case AttributeType.Health:
					lReturnValue = pValue < 0;
					break;
			}
			
			return lReturnValue;
		}
	}

	public class DamageAbsorptionTalentData : HeroTalentData
	{
		public int Absorption { get; protected set; }

		public int Reflection { get; protected set; }
		
		public override void Load(XmlElement pXmlElem)
        {
			base.Load(pXmlElem);

				// A missing Absorption defaults to 100 and a missing Reflection to 0. The trigger
				// is forced to ReceivingDamage regardless of Moment.
				Absorption = XmlHelper.ReadIntegerAttribute(pXmlElem, "Absorption", 100);
				Reflection = XmlHelper.ReadIntegerAttribute(pXmlElem, "Reflection", 0);
			TriggerMoment = HeroTalentTrigger.ReceivingDamage;
		}
	}

	public class CauseDamageTalentData : HeroTalentData
	{
		public int Multiplier { get; protected set; }
		public int Range { get; protected set; }
		
		public override void Load(XmlElement pXmlElem)
        {
			base.Load(pXmlElem);

			Multiplier = XmlHelper.ReadIntegerAttribute(pXmlElem, "Multiplier");
			// A missing Range reads as int.MaxValue rather than the 10000 used for skill blocks.
			// Unlike the absorption and inflicted-damage talents, TriggerMoment keeps whatever
			// Moment gave.
			Range = XmlHelper.ReadIntegerAttribute(pXmlElem, "Range", int.MaxValue);
		}
	}


	//Damage inflicted is boosted by the hero at X%
	public class InflictedDamageModifierTalentData : HeroTalentData
	{
		public int Multiplier { get; protected set; }
		
		public override void Load(XmlElement pXmlElem)
        {
			base.Load(pXmlElem);

			Multiplier = XmlHelper.ReadIntegerAttribute(pXmlElem, "Multiplier");
			// Forced after base.Load, so these talents always trigger on Attacking whatever the
			// Moment attribute says.
			TriggerMoment = HeroTalentTrigger.Attacking;
		}
	}


	/// <summary>
	/// Serves both RoleModel and OriginalGangsta talents, which add only a single Value to the
	/// shared fields.
	/// </summary>
	public class RegularTalentData : HeroTalentData
	{
		public int Value { get; protected set; }

		public override void Load(XmlElement pXmlElem)
        {
			base.Load(pXmlElem);

			Value = XmlHelper.ReadIntegerAttribute(pXmlElem, "Value");
		}
	}
}
