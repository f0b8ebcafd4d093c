/*
 * Loads cash-shop reward entries from an XML string into a dictionary keyed by reward ID.
 * LoadFromXML parses the text, starts a new map, and hands each direct child element named exactly
 * "List" to a fresh CashRewardData, which reads its own attributes before being stored under its
 * ID.
 */
using System.Xml;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Data
{
    public class CashRewardDataBag
    {
        private Dictionary<int, CashRewardData> cashRewardDataMap;

        public CashRewardDataBag()
        {
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, and null until LoadFromXML has run.
        /// </summary>
        public Dictionary<int, CashRewardData> GetDataMap()
        {
            return cashRewardDataMap;
        }

        public void LoadFromXML( string pXmlString )
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(pXmlString);
            XmlElement elemRoot = document.DocumentElement;

            // Each call discards earlier entries, and two List elements sharing an ID leave only
            // the later one in the map.
            cashRewardDataMap = new Dictionary<int,CashRewardData>();
            // process kind of data
            XmlNodeList childNodes = elemRoot.ChildNodes;
            foreach ( XmlNode node in childNodes)
            {
                if ( node is XmlElement )
                {
                    XmlElement childElem = (XmlElement)node;
                    // The name is compared exactly and case-sensitively, and non-element nodes
                    // such as comments and text are skipped before this test.
                    if ( childElem.Name.Equals("List") )
                    {
                        CashRewardData data = new CashRewardData();
                        data.Load(childElem);
                        cashRewardDataMap[data.ID] = data;
                    }
                }
            }
        }
    }
    public class CashRewardData
    {
        public CashRewardData()
        {
        }

        /// <summary>
        /// Cash reward ID.
        /// </summary>
        public int ID {get;protected set;}
        public string Comment {get;protected set;}
        public int Cash {get;protected set;}
        public string ImageIcon {get;protected set;}
        public int NameId {get;protected set;}

        /// <summary>
        /// Each attribute is read independently through XmlHelper, so an absent one gets the
        /// helper's default without affecting the rest; the method is virtual, so a subclass can
        /// read extra attributes after calling it.
        /// </summary>
        public virtual void Load( XmlElement pXmlElem )
        {
            ID = XmlHelper.ReadIntegerAttribute( pXmlElem, "ID" );
            NameId = XmlHelper.ReadIntegerAttribute( pXmlElem, "NameID" );
            ImageIcon = XmlHelper.ReadStringAttribute( pXmlElem, "ImageIcon" );
            Comment = XmlHelper.ReadStringAttribute( pXmlElem, "Comment" );
            Cash = XmlHelper.ReadIntegerAttribute( pXmlElem, "Cash" );
        }

        /// <summary>
        /// 
        /// Debug Function which builds text of this struture .
        /// 
        /// </summary>
        public void DebugPrint()
        {
            string str = "{ ";
            str += "[ ID = " + ID + " ], ";
            str += "[ NameID = " + NameId + " ], ";
            str += "[ ImageIcon = " + ImageIcon + " ], ";
            str += "[ Comment = " + Comment + " ], ";
            str += "[ Cash = " + Cash + " ] }";
        }
    }
}
