/*
 * Holds one arena road: its Type and the ordered path points read from the PosX and PosY
 * attributes of its child elements.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class ArenaRoadData
	{
		public struct Point
		{
			public int X { get; set; }

			public int Y { get; set; }
		}

		public int Type { get; protected set; }

		public Point[] Path { get; protected set; }

		public void Load(XmlElement pElem)
		{
			Type = XmlHelper.ReadIntegerAttribute(pElem, "Type");
			XmlNodeList childNodes = pElem.ChildNodes;
			Path = new Point[childNodes.Count];
			int num = 0;
			foreach (XmlNode item in childNodes)
			{
				if (item is XmlElement)
				{
					XmlElement pElem2 = (XmlElement)item;
					Point point = default(Point);
					point.X = XmlHelper.ReadIntegerAttribute(pElem2, "PosX");
					point.Y = XmlHelper.ReadIntegerAttribute(pElem2, "PosY");
					Path[num] = point;
				}
				// num advances on every child node, so a comment node leaves its slot as the
				// default point (0, 0).
				num++;
			}
		}
	}
}
