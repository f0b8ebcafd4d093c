using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// Experience a hero needs for each level: row i (0-based) is level i + 1, and its Exp is the
	/// total experience at which that level is reached.
	/// </summary>
	public class HeroLevelsDataBag
	{
		public class HeroLevelsData
		{
			public int Level { get; set; }
			public int Exp { get; set; }
		}

		private HeroLevelsData[] levels = new HeroLevelsData[0];

		/// <summary>
		/// Levels must run 1..N: each List is stored at Level - 1.
		/// </summary>
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);
			XmlElement lRoot = lDoc.DocumentElement;
			levels = new HeroLevelsData[XmlHelper.CountChildElements(lRoot, "List")];
			foreach (XmlNode lNode in lRoot.ChildNodes)
			{
				XmlElement lElem = lNode as XmlElement;
				if (lElem != null && lElem.Name == "List")
				{
					HeroLevelsData lLevel = new HeroLevelsData();
					lLevel.Level = XmlHelper.ReadIntegerAttribute(lElem, "Level");
					lLevel.Exp = XmlHelper.ReadIntegerAttribute(lElem, "Exp");
					levels[lLevel.Level - 1] = lLevel;
				}
			}
		}

		public int GetHeroLevelsCount()
		{
			return levels.Length;
		}

		public HeroLevelsData GetHeroLevelsData(int pIndex)
		{
			return levels[pIndex];
		}
	}
}
