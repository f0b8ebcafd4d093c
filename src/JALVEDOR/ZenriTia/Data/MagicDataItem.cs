/*
 * Holds the attributes of one magic entry. The static constructor builds one table of attribute
 * mappings that every instance shares, and Load uses it to turn an XML element into a map from
 * attribute kind to boxed value. Load also marks every loaded kind visible, and the typed getter,
 * SkillID and the visibility methods then read those two maps. Load must run before any other
 * instance member, because both maps stay null until it does. Visibility is a per-instance flag
 * kept apart from the values, and a later Load resets it.
 */
using System;
using System.Xml;
using System.Collections.Generic;



namespace JALVEDOR.ZenriTia.Data
{
	public class MagicDataItem {
		/// <summary>
		/// The numbers serve as dictionary keys, not positions, so the gap after 16 and the
		/// out-of-order Freeze value change nothing. The one effect is that enumeration, as in
		/// DebugPrint, runs in ascending numeric order.
		/// </summary>
		public enum MagicAttribute {

			Name			= 0,
			SkillID			= 1,
			BuildLevel		= 2,
			ImageIcon		= 3,
			Level			= 4,
			Gold			= 5,
			UpgradeBuildLevel=6,
			UpgradeGold		= 7,
			UpgradeTime		= 8,

			Explosion		= 9,
			AddTime			= 10,
			FightingPower	= 11,
			Comment			= 12,

			NameId			= 13,
			TextId			= 14,

			BuildAssaultTargetType = 15,
			DamageReceiveMultiplier = 16, // 表示受伤值的倍率

			Assault					= 34021,
			FixedAssault			= 34022,
			RestorationBlood	= 34023,
			FixedBlood			= 34024,
			AddAttack				= 34025,

			BuildAssault				= 34027,
			FixedBuildAssault		= 34028,

			DOT							= 34031,
			ReduceAttack				= 34032,
			AddSpeed				= 34033,
			AddMove					= 34034,
			MagicTime				= 34036,

			InvincibleUnit = 34037,
			InvincibleTime = 34038,
			Freeze = 34029,


			ResourcesAddition = 36128,//资源增幅
			DamageSusceptibility = 36129,//受伤值倍率
		}

		
		//Write
		
		private Dictionary<MagicAttribute, object>	attributesData;
		/// <summary>
		/// Visibility flag per loaded attribute kind. After Load its keys match those of the value
		/// map, so SetVisible cannot add a new kind.
		/// </summary>
		private Dictionary<MagicAttribute, bool> attributesVisible;
		
		
		//Read
		
		private static XmlAttributeProcessor<MagicAttribute> attributeProcessor;
		
		/// <summary>
		/// Registers each enum member exactly once with its XML attribute name, value type and, for
		/// most, a default. Three XML names differ from the enum names: InvincibleUnit reads
		/// "Invincible", FightingPower reads "Fighting_Power" and NameId reads "NameID".
		/// </summary>
		static MagicDataItem()
		{
			attributeProcessor = new XmlAttributeProcessor<MagicAttribute>();
			
			// SkillID, BuildLevel and Level are the only registrations given no default value.
			attributeProcessor.AddAttributeInfo(MagicAttribute.SkillID, "SkillID", typeof(int));
			attributeProcessor.AddAttributeInfo(MagicAttribute.Name, "Name", typeof(string), string.Empty);
			attributeProcessor.AddAttributeInfo(MagicAttribute.BuildLevel, "BuildLevel", typeof(int));
			attributeProcessor.AddAttributeInfo(MagicAttribute.ImageIcon, "ImageIcon", typeof(string), string.Empty);
			attributeProcessor.AddAttributeInfo(MagicAttribute.Level, "Level", typeof(int));

			attributeProcessor.AddAttributeInfo(MagicAttribute.Gold, "Gold", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.UpgradeBuildLevel, "UpgradeBuildLevel", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.UpgradeGold, "UpgradeGold", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.UpgradeTime, "UpgradeTime", typeof(int), 0);
			
			attributeProcessor.AddAttributeInfo(MagicAttribute.FixedAssault, "FixedAssault", typeof(int), 0);
			// Each fixed/scaled pair registers the fixed part as int and the scaled part as float,
			// so GetAttribute must be called with int for FixedAssault and with float for Assault.
			attributeProcessor.AddAttributeInfo(MagicAttribute.Assault, "Assault", typeof(float), 0.0f);

			attributeProcessor.AddAttributeInfo(MagicAttribute.FixedBlood, "FixedBlood", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.RestorationBlood, "RestorationBlood", typeof(float), 0.0f);

			attributeProcessor.AddAttributeInfo(MagicAttribute.FixedBuildAssault, "FixedBuildAssault", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.BuildAssault, "BuildAssault", typeof(float), 0.0f);
			attributeProcessor.AddAttributeInfo(MagicAttribute.BuildAssaultTargetType, "BuildAssaultTargetType", typeof(string), string.Empty);

			attributeProcessor.AddAttributeInfo(MagicAttribute.InvincibleUnit, "Invincible", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.AddSpeed, "AddSpeed", typeof(float), 0.0f);
			attributeProcessor.AddAttributeInfo(MagicAttribute.AddMove, "AddMove", typeof(float), 0.0f);
			attributeProcessor.AddAttributeInfo(MagicAttribute.AddAttack, "AddAttack", typeof(float), 0.0f);
			attributeProcessor.AddAttributeInfo(MagicAttribute.MagicTime, "MagicTime", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.ReduceAttack, "ReduceAttack", typeof(float), 0.0f);

			attributeProcessor.AddAttributeInfo(MagicAttribute.Freeze, "Freeze", typeof(int), 0);
			
			attributeProcessor.AddAttributeInfo(MagicAttribute.Explosion, "Explosion", typeof(int), 0);
			
			attributeProcessor.AddAttributeInfo(MagicAttribute.AddTime, "AddTime", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.FightingPower, "Fighting_Power", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.DOT, "DOT", typeof(float), 0f);
			
			attributeProcessor.AddAttributeInfo(MagicAttribute.InvincibleTime, "InvincibleTime", typeof(int), 0);
			
			// Both multiplier attributes default to 1.0f, the neutral value for a multiplier,
			// while every other numeric attribute that has a default uses zero.
			attributeProcessor.AddAttributeInfo(MagicAttribute.DamageSusceptibility, "DamageSusceptibility", typeof(float), 1.0f);
			attributeProcessor.AddAttributeInfo(MagicAttribute.Comment, "Comment", typeof(string), string.Empty);
			
			attributeProcessor.AddAttributeInfo(MagicAttribute.NameId, "NameID", typeof(int), 0);
			attributeProcessor.AddAttributeInfo(MagicAttribute.TextId, "TextId", typeof(int), 0);

			attributeProcessor.AddAttributeInfo(MagicAttribute.ResourcesAddition, "ResourcesAddition", typeof(float), 0.0f);

			attributeProcessor.AddAttributeInfo(MagicAttribute.DamageReceiveMultiplier, "DamageReceiveMultiplier", typeof(float), 1.0f);
			

		}
		
		/// <summary>
		/// Unboxes the SkillID value as int, and throws KeyNotFoundException when the loaded map
		/// holds no SkillID entry.
		/// </summary>
		public int SkillID
		{
			get
			{
				return this.GetAttribute<int>(MagicAttribute.SkillID);
			}
		}
		
		/// <summary>
		/// Replaces both maps on every call. Each key returned by the shared processor gets a
		/// visible flag of true, so an earlier SetVisible(false) does not survive a reload.
		/// </summary>
		public void Load(XmlElement pXmlElem)
		{
			this.attributesData = MagicDataItem.attributeProcessor.ProcessXmlElement(pXmlElem);
			this.attributesVisible = new Dictionary<MagicAttribute, bool>();
			foreach(var item in this.attributesData.Keys)
			{
				this.attributesVisible.Add(item, true);
			}
		}
		
		/// <summary>
		/// Use this before GetAttribute when an attribute may be absent, since GetAttribute does
		/// not check.
		/// </summary>
		public bool HasAttribute(MagicAttribute pAttrId)
		{
			return this.attributesData.ContainsKey(pAttrId);
		}
		
		/// <summary>
		/// Unboxes without conversion, so T must be the exact stored type. Reading a float
		/// attribute such as Assault as int throws InvalidCastException, and a missing key throws
		/// KeyNotFoundException.
		/// </summary>
		public T GetAttribute<T>(MagicAttribute pAttrId)
		{
			return (T)this.attributesData[pAttrId];
		}

		/// <summary>
		/// Changes the flag only for kinds that Load produced and silently ignores the rest, so
		/// those keep reporting false.
		/// </summary>
		public void SetVisible(MagicAttribute pAttrId, bool pIsVisible)
		{
			if (this.attributesVisible.ContainsKey(pAttrId))
			{
				this.attributesVisible[pAttrId] = pIsVisible;
			}
		}

		/// <summary>
		/// Returns false for any kind not present after Load, so absent and hidden attributes look
		/// the same.
		/// </summary>
		public bool GetVisible(MagicAttribute pAttrId)
		{
			if (this.attributesVisible.ContainsKey(pAttrId))
			{
				return this.attributesVisible[pAttrId];
			}
			else
			{
				return false;
			}
		}
		
		public void DebugPrint()
		{
			string r = "{ ";
			// Walks every enum value in ascending numeric order and appends only the loaded ones
			// as "[ Name, value ], " pairs.
			foreach (MagicAttribute attrType in Enum.GetValues(typeof(MagicAttribute)))
			{
				if (this.HasAttribute(attrType))
				{
					r += "[ " + Enum.GetName(typeof(MagicAttribute), attrType) + ", " + this.attributesData[attrType].ToString() + " ], ";
				}
			}
			r += "}";
		}
	}
}
