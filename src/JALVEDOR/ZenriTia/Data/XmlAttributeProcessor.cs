using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// A table of XML attributes, each registered under a key with its name, value type (int,
	/// float, string or comma separated int[]) and optional default. Each value is boxed as exactly
	/// its registered type, so readers can unbox it with that type.
	/// </summary>
	public class XmlAttributeProcessor<TKey>
	{
		private class AttributeInfo
		{
			public string XmlName;
			public Type ValueType;
			public object DefaultValue;
		}

		private List<KeyValuePair<TKey, AttributeInfo>> attributeInfos = new List<KeyValuePair<TKey, AttributeInfo>>();

		/// <summary>
		/// Registers an attribute without a default: when it is absent its key is left out.
		/// </summary>
		public void AddAttributeInfo(TKey pKey, string pXmlName, Type pValueType)
		{
			AddAttributeInfo(pKey, pXmlName, pValueType, null);
		}

		/// <summary>
		/// A null default behaves as no default.
		/// </summary>
		public void AddAttributeInfo(TKey pKey, string pXmlName, Type pValueType, object pDefaultValue)
		{
			if (pValueType != typeof(int) && pValueType != typeof(float) && pValueType != typeof(string) && pValueType != typeof(int[]))
			{
				throw new NotSupportedException("Attribute " + pXmlName + " has unsupported type " + pValueType);
			}
			AttributeInfo lInfo = new AttributeInfo();
			lInfo.XmlName = pXmlName;
			lInfo.ValueType = pValueType;
			lInfo.DefaultValue = pDefaultValue;
			attributeInfos.Add(new KeyValuePair<TKey, AttributeInfo>(pKey, lInfo));
		}

		/// <summary>
		/// Reads every registered attribute of pElem. Absent or blank attributes take their default,
		/// or are left out when they have none.
		/// </summary>
		public Dictionary<TKey, object> ProcessXmlElement(XmlElement pElem)
		{
			Dictionary<TKey, object> lValues = new Dictionary<TKey, object>();
			foreach (KeyValuePair<TKey, AttributeInfo> lEntry in attributeInfos)
			{
				AttributeInfo lInfo = lEntry.Value;
				object lValue;
				if (string.IsNullOrWhiteSpace(pElem.GetAttribute(lInfo.XmlName)))
				{
					lValue = lInfo.DefaultValue;
				}
				else if (lInfo.ValueType == typeof(int))
				{
					lValue = XmlHelper.ReadIntegerAttribute(pElem, lInfo.XmlName);
				}
				else if (lInfo.ValueType == typeof(float))
				{
					lValue = XmlHelper.ReadFloatAttribute(pElem, lInfo.XmlName);
				}
				else if (lInfo.ValueType == typeof(int[]))
				{
					lValue = XmlHelper.ReadIntegerArrayAttribute(pElem, lInfo.XmlName);
				}
				else
				{
					lValue = XmlHelper.ReadStringAttribute(pElem, lInfo.XmlName);
				}
				if (lValue != null)
				{
					lValues[lEntry.Key] = lValue;
				}
			}
			return lValues;
		}
	}
}
