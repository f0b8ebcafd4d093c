using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// Honor price of hiring a hero with honor: row i (List Count="i" Honor="...") is the price
	/// after i honor hires today. Past the last row the last price holds.
	/// </summary>
	public class HeroHonorLotteryDataBag
	{
		private int[] honorCosts = new int[0];

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);
			XmlElement lRoot = lDoc.DocumentElement;
			honorCosts = new int[XmlHelper.CountChildElements(lRoot, "List")];
			foreach (XmlNode lNode in lRoot.ChildNodes)
			{
				XmlElement lElem = lNode as XmlElement;
				if (lElem != null && lElem.Name == "List")
				{
					honorCosts[XmlHelper.ReadIntegerAttribute(lElem, "Count")] = XmlHelper.ReadIntegerAttribute(lElem, "Honor");
				}
			}
		}

		public int GetHireHonorCost(int pHiredToday)
		{
			return honorCosts[System.Math.Min(pHiredToday, honorCosts.Length - 1)];
		}
	}
}
