/*
 * Contract for turning an XML element into an untyped parsed object.
 */
using System.Xml;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Data
{
	public interface XmlAttributeParser
	{
		object Parse(XmlElement pElem);
	}
}
