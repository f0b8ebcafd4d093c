/*
 * Parses the guide XML into guide groups stored by their Type, so that Types 1, 2 and 3 are
 * returned by the soldier, hero and magic getters.
 */
using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class NewGuideDataBag {
		private NewGuideData[] newGuideDataArray;

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			
			XmlElement elem = doc.DocumentElement;
			
			// The array is sized by the same prefix match as the loop below. A Type outside 1..N throws
			// IndexOutOfRangeException.
			int subElemCount = XmlHelper.CountChildElements(elem, "List", XmlHelper.NameComparison.StartsWith);
			this.newGuideDataArray = new NewGuideData[subElemCount];
			
			XmlNodeList subNodes = elem.ChildNodes;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					if (subElem.Name.StartsWith("List"))
					{
						NewGuideData newGuideData = new NewGuideData();
						newGuideData.Load(subElem);
						// Example: a group with Type 3 lands in slot 2, which GetNewGuideMagics
						// returns; a slot whose Type never appears stays null.
						this.newGuideDataArray[newGuideData.Type - 1] = newGuideData;
					}
				}
			}
		}
		
		/// <summary>
		/// Each getter throws IndexOutOfRangeException when the XML held fewer groups than its slot
		/// needs.
		/// </summary>
		public NewGuideData GetNewGuideSoldiers()
		{
			return this.newGuideDataArray[0];
		}
		
		public NewGuideData GetNewGuideHeros()
		{
			return this.newGuideDataArray[1];
		}
		
		public NewGuideData GetNewGuideMagics()
		{
			return this.newGuideDataArray[2];
		}
	}
	
}
