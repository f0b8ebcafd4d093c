/*
 * One store entry mapped to XML, each property written as an attribute of its element; Points and
 * Price are kept as strings.
 */
using System;
[Serializable]
public class NodeStoreItem
{
	[System.Xml.Serialization.XmlAttribute]
	public int Id{ set;get;}
	[System.Xml.Serialization.XmlAttribute]
	public string AppleStoreProductId{ set;get;}
	[System.Xml.Serialization.XmlAttribute]
	public string Points{ set;get;}
	[System.Xml.Serialization.XmlAttribute]
	public string Price{ set;get;}
	[System.Xml.Serialization.XmlAttribute]
	public string Comment{ set;get;}
}
