using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// XML root element named root; its repeated StoreItem children fill StoreItems.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute("root", Namespace = "", IsNullable = false)]
public class RootStore
{
	[XmlElement("StoreItem",typeof(NodeStoreItem))]
	public List<NodeStoreItem> StoreItems{ set; get;}
}
