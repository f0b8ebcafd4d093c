using System;
using System.Globalization;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// Reads typed values from the attributes of the game data XML. An attribute that is missing,
	/// empty or only whitespace counts as absent and gives the default. Numbers use the invariant
	/// culture; text that is not a number throws FormatException.
	/// </summary>
	public static class XmlHelper
	{
		public enum NameComparison
		{
			Equals,
			StartsWith
		}

		/// <summary>
		/// The trimmed attribute value, or null when it is absent or blank.
		/// </summary>
		private static string ReadRawAttribute(XmlElement pElem, string pName)
		{
			string lValue = pElem.GetAttribute(pName);
			return string.IsNullOrWhiteSpace(lValue) ? null : lValue.Trim();
		}

		public static int ReadIntegerAttribute(XmlElement pElem, string pName, int pDefault = 0)
		{
			string lValue = ReadRawAttribute(pElem, pName);
			return lValue == null ? pDefault : int.Parse(lValue, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The value as written (not trimmed), or the default when it is absent or blank.
		/// </summary>
		public static string ReadStringAttribute(XmlElement pElem, string pName, string pDefault = "")
		{
			string lValue = pElem.GetAttribute(pName);
			return string.IsNullOrWhiteSpace(lValue) ? pDefault : lValue;
		}

		public static float ReadFloatAttribute(XmlElement pElem, string pName, float pDefault = 0f)
		{
			string lValue = ReadRawAttribute(pElem, pName);
			return lValue == null ? pDefault : float.Parse(lValue, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Accepts true/false (any case) and 1/0.
		/// </summary>
		public static bool ReadBooleanAttribute(XmlElement pElem, string pName, bool pDefault)
		{
			string lValue = ReadRawAttribute(pElem, pName);
			if (lValue == null)
			{
				return pDefault;
			}
			if (lValue == "1")
			{
				return true;
			}
			if (lValue == "0")
			{
				return false;
			}
			return bool.Parse(lValue);
		}

		/// <summary>
		/// An integer scaled to a float: Attack_Percent="150" with scale 0.01 gives 1.5. The default
		/// is returned as given, unscaled.
		/// </summary>
		public static float ReadFixedPointAttribute(XmlElement pElem, string pName, float pScale, float pDefault)
		{
			string lValue = ReadRawAttribute(pElem, pName);
			return lValue == null ? pDefault : int.Parse(lValue, NumberStyles.Integer, CultureInfo.InvariantCulture) * pScale;
		}

		/// <summary>
		/// Comma separated integers ("5,3"); null when the attribute is absent.
		/// </summary>
		public static int[] ReadIntegerArrayAttribute(XmlElement pElem, string pName)
		{
			string lValue = ReadRawAttribute(pElem, pName);
			return lValue == null ? null : ParseIntegers(lValue);
		}

		/// <summary>
		/// Comma separated floats; null when the attribute is absent.
		/// </summary>
		public static float[] ReadFloatArrayAttribute(XmlElement pElem, string pName)
		{
			string lValue = ReadRawAttribute(pElem, pName);
			if (lValue == null)
			{
				return null;
			}
			string[] lParts = lValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			float[] lResult = new float[lParts.Length];
			for (int i = 0; i < lParts.Length; i++)
			{
				lResult[i] = float.Parse(lParts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
			return lResult;
		}

		/// <summary>
		/// Rows of pColumns integers: rows are separated by ';' and values by ',' ("1,2;9,1"). Without
		/// any ';' a flat list is cut into rows of pColumns. Null when the attribute is absent; a
		/// row of another length throws FormatException.
		/// </summary>
		public static int[,] ReadInteger2DArrayAttribute(XmlElement pElem, string pName, int pColumns)
		{
			string lValue = ReadRawAttribute(pElem, pName);
			if (lValue == null)
			{
				return null;
			}
			string[] lRows = lValue.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			int[] lFlat = ParseIntegers(lValue.Replace(';', ','));
			if (lFlat.Length % pColumns != 0 || (lRows.Length > 1 && lRows.Length * pColumns != lFlat.Length))
			{
				throw new FormatException("Attribute " + pName + " must hold rows of " + pColumns + " values: " + lValue);
			}
			int[,] lResult = new int[lFlat.Length / pColumns, pColumns];
			for (int i = 0; i < lFlat.Length; i++)
			{
				lResult[i / pColumns, i % pColumns] = lFlat[i];
			}
			return lResult;
		}

		/// <summary>
		/// Comma separated member names or numbers of a flags enum, ORed together
		/// ("GroundSoldiers,Walls"). An absent attribute gives the enum's zero value.
		/// </summary>
		public static T ReadEnumFlagsArrayAttribute<T>(XmlElement pElem, string pName) where T : struct, Enum
		{
			string lValue = ReadRawAttribute(pElem, pName);
			long lFlags = 0;
			if (lValue != null)
			{
				foreach (string lPart in lValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					lFlags |= Convert.ToInt64(Enum.Parse(typeof(T), lPart.Trim(), true));
				}
			}
			return (T)Enum.ToObject(typeof(T), lFlags);
		}

		/// <summary>
		/// Counts the element children whose name equals, or starts with, pName.
		/// </summary>
		public static int CountChildElements(XmlElement pElem, string pName, NameComparison pComparison = NameComparison.Equals)
		{
			int lCount = 0;
			foreach (XmlNode lNode in pElem.ChildNodes)
			{
				XmlElement lChild = lNode as XmlElement;
				if (lChild != null && (pComparison == NameComparison.Equals ? lChild.Name == pName : lChild.Name.StartsWith(pName)))
				{
					lCount++;
				}
			}
			return lCount;
		}

		private static int[] ParseIntegers(string pValue)
		{
			string[] lParts = pValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			int[] lResult = new int[lParts.Length];
			for (int i = 0; i < lParts.Length; i++)
			{
				lResult[i] = int.Parse(lParts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
			}
			return lResult;
		}
	}
}
