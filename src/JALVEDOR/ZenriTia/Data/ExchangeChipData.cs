/*
 * Holds one exchange entry read from an XML element's ID, Name and HeroChipNum attributes; Load is
 * virtual so a subclass can read more.
 */
using UnityEngine;
using System.Xml;


namespace JALVEDOR.ZenriTia.Data
{
    public class ExchangeChipData
    {
        public string Name { get; protected set; }

        public int ID { get; protected set; }

        public int HeroChipNum { get; protected set; }

        public ExchangeChipData()
        {
            
        }

        public virtual void Load(XmlElement pXmlElem)
        {
            ID =            XmlHelper.ReadIntegerAttribute(pXmlElem, "ID");
            Name =          XmlHelper.ReadStringAttribute(pXmlElem, "Name");
            HeroChipNum =   XmlHelper.ReadIntegerAttribute(pXmlElem, "HeroChipNum");
        }
    }
}
