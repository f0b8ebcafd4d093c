/*
 * Builds a square attack-by-defense multiplier table from XML and looks up ratios by 1-based type
 * numbers. LoadFromXML sizes the table from the number of List elements. Each List then fills its
 * attack row through ProcessDefenseItems, which reads its Items children.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class AttackRatioTable
	{
		public enum AttackType
		{
			Melee = 0,
			Puncture = 1,
			Magic = 2,
			Damage = 3,
			Hero = 4
		}

		private float[,] attackDefenseRatio;

		public float GetRatio(int pAttackType, int pDefenseType)
		{
			// Types are 1-based: GetRatio(2, 3) reads row 1, column 2. Pairs the XML never gives
			// stay 0.
			return attackDefenseRatio[pAttackType - 1, pDefenseType - 1];
		}

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(pXmlString);
			XmlElement documentElement = xmlDocument.DocumentElement;
			int tableSize = XmlHelper.CountChildElements(documentElement, "List");
			// Rows and columns share one size, so every attack and defense type must lie between 1
			// and the number of List elements.
			attackDefenseRatio = new float[tableSize, tableSize];
			XmlNodeList childNodes = documentElement.ChildNodes;
			foreach (XmlNode item in childNodes)
			{
				if (!(item is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement = (XmlElement)item;
				if (xmlElement.Name.Equals("List"))
				{
					int attackType = XmlHelper.ReadIntegerAttribute(xmlElement, "AttackType");
					ProcessDefenseItems(tableSize, attackType, xmlElement);
				}
			}
		}

		public void DebugPrint()
		{
			string str = "Attack x Defense Ratio Table \n";
			for (int i = 0; i < attackDefenseRatio.GetLength(0); i++)
			{
				for (int j = 0; j < attackDefenseRatio.GetLength(1); j++)
				{
					str = str + attackDefenseRatio[i, j] + "\t\t\t";
				}
				str += "\n";
			}
		}

		private void ProcessDefenseItems(int pTableSize, int pAttackType, XmlElement pElem)
		{
			XmlNodeList childNodes = pElem.ChildNodes;
			foreach (XmlNode item in childNodes)
			{
				if (!(item is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement = (XmlElement)item;
				if (xmlElement.Name.Equals("Items"))
				{
					int defenseType = XmlHelper.ReadIntegerAttribute(xmlElement, "DefenseType");
					float value = XmlHelper.ReadFloatAttribute(xmlElement, "Ratio");
					// A repeated DefenseType within one row overwrites the earlier ratio.
					attackDefenseRatio[pAttackType - 1, defenseType - 1] = value;
				}
			}
		}
	}
}
