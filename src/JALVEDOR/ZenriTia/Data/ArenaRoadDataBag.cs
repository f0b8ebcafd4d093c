/*
 * Loads arena road definitions and the honor values for a win and a loss from one XML string, then
 * serves roads by type through GetRoad.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class ArenaRoadDataBag
	{
		private ArenaRoadData[] arenaRoadTypes;

		public int Winhonor { get; protected set; }

		public int Losehonor { get; protected set; }

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(pXmlString);
			XmlElement documentElement = xmlDocument.DocumentElement;
			Winhonor = XmlHelper.ReadIntegerAttribute(documentElement, "Winhonor");
			Losehonor = XmlHelper.ReadIntegerAttribute(documentElement, "Losehonor");
			XmlNodeList childNodes = documentElement.ChildNodes;
			arenaRoadTypes = new ArenaRoadData[childNodes.Count];
			foreach (XmlNode item in childNodes)
			{
				if (!(item is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement = (XmlElement)item;
				if (xmlElement.Name.Equals("List"))
				{
					ArenaRoadData arenaRoadData = new ArenaRoadData();
					arenaRoadData.Load(xmlElement);
					// Roads are stored with Type as a 0-based index, so Type must be below the
					// root's child-node count. A type with no road reads back as null from
					// GetRoad.
					arenaRoadTypes[arenaRoadData.Type] = arenaRoadData;
				}
			}
		}

		public ArenaRoadData GetRoad(int pType)
		{
			return arenaRoadTypes[pType];
		}
	}
}
