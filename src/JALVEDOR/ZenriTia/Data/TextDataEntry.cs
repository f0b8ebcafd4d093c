using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class TextDataEntry
	{
		public string Text { get; set; }
		public string Plural { get; set; }
		public string Description { get; set; }
	}

	/// <summary>
	/// The texts of one language: List elements with Id, Text and optional Plural and Description.
	/// </summary>
	public class TextDataBag
	{
		private Dictionary<int, TextDataEntry> entries = new Dictionary<int, TextDataEntry>();

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);
			entries = new Dictionary<int, TextDataEntry>();
			foreach (XmlNode lNode in lDoc.DocumentElement.ChildNodes)
			{
				XmlElement lElem = lNode as XmlElement;
				if (lElem != null && lElem.Name.StartsWith("List"))
				{
					TextDataEntry lEntry = new TextDataEntry();
					lEntry.Text = XmlHelper.ReadStringAttribute(lElem, "Text");
					lEntry.Plural = XmlHelper.ReadStringAttribute(lElem, "Plural");
					lEntry.Description = XmlHelper.ReadStringAttribute(lElem, "Description");
					entries[XmlHelper.ReadIntegerAttribute(lElem, "Id")] = lEntry;
				}
			}
		}

		/// <summary>
		/// Never null: an unknown id gives an entry whose texts read "#id".
		/// </summary>
		public TextDataEntry GetTextEntry(int pId)
		{
			TextDataEntry lEntry;
			if (!entries.TryGetValue(pId, out lEntry))
			{
				lEntry = new TextDataEntry();
				lEntry.Text = "#" + pId;
				lEntry.Plural = string.Empty;
				lEntry.Description = lEntry.Text;
			}
			return lEntry;
		}
	}
}
