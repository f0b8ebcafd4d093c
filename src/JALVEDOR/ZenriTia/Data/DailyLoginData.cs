/*
 * Loads daily-login reward rows from an XML string into a list that keeps document order.
 * LoadFromXML parses the text, replaces the list, and lets a new DailyLoginData read the
 * attributes of each direct child element named exactly "List", appending it in turn; rows with
 * the same ID are kept as separate entries.
 */
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Data
{
    public class DailyLoginDataBag
    {
        private List<DailyLoginData> dailyLoginDataList;

        public DailyLoginDataBag()
        {
        }

        /// <summary>
        /// Returns the live list, so a change made by one caller is seen by every other holder;
        /// null before LoadFromXML.
        /// </summary>
        public List<DailyLoginData> GetDataList()
        {
            return dailyLoginDataList;
        }

        public void LoadFromXML( string pXmlString )
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(pXmlString);
            XmlElement elemRoot = document.DocumentElement;

            // Recreated on every load, so reloading replaces the rows rather than appending to
            // them.
            dailyLoginDataList = new List<DailyLoginData>();
            // process kind of data
            XmlNodeList childNodes = elemRoot.ChildNodes;
            foreach ( XmlNode node in childNodes)
            {
                if ( node is XmlElement )
                {
                    XmlElement childElem = (XmlElement)node;
                    // Only direct children of the root are visited, so List elements nested deeper
                    // are not loaded.
                    if ( childElem.Name.Equals("List") )
                    {
                        DailyLoginData data = new DailyLoginData();
                        data.Load(childElem);
                        dailyLoginDataList.Add( data );
                    }
                }
            }
        }
    }

    public class DailyLoginData
    {
        public DailyLoginData()
        {
        }

        /// <summary>
        /// Daily Login ID.
        /// </summary>
        public int ID {get;protected set;}
		public int StreetCredit {get; protected set;}
        public int Gold {get;protected set;}
        public int HeroID {get;protected set;}
        public int HeroNumber {get;protected set;}
        public int NameID {get;protected set;}
        public int BossShard {get;protected set;}
        public int Cash {get;protected set;}
        public int Juice {get;protected set;}
        public string BackgroundImage {get;protected set;}

        /// <summary>
        /// Each reward field is read independently through XmlHelper, so an absent attribute gets
        /// the helper's default without affecting the others; the XML attribute behind HeroNumber
        /// is HeroNum.
        /// </summary>
        public virtual void Load( XmlElement pXmlElem )
        {
            ID = XmlHelper.ReadIntegerAttribute( pXmlElem, "ID" );
            StreetCredit = XmlHelper.ReadIntegerAttribute (pXmlElem, "StreetCredit");
            Gold = XmlHelper.ReadIntegerAttribute( pXmlElem, "Gold" );
            BossShard = XmlHelper.ReadIntegerAttribute( pXmlElem, "BossShard" );
            Cash = XmlHelper.ReadIntegerAttribute( pXmlElem, "Cash" );
            Juice = XmlHelper.ReadIntegerAttribute( pXmlElem, "Juice" );
            HeroID = XmlHelper.ReadIntegerAttribute( pXmlElem, "HeroID" );
            HeroNumber = XmlHelper.ReadIntegerAttribute( pXmlElem, "HeroNum" );
            NameID = XmlHelper.ReadIntegerAttribute( pXmlElem, "NameID" );
            BackgroundImage = XmlHelper.ReadStringAttribute( pXmlElem, "BackgroundImage" );
        }
        /// <summary>
        /// 
        /// Debug Function which builds text of this struture .
        /// 
        /// </summary>
        public void DebugPrint()
        {
            // Covers only ID, NameID, StreetCredit, Gold, HeroID and HeroNum; BossShard, Cash,
            // Juice and the background image are not included.
            string str = "{ ";
            str += "[ ID = " + ID + " ], ";
            str += "[ NameID = " + NameID + " ], ";
            str += "[ StreetCredit = " + StreetCredit + " ], ";
            str += "[ Gold = " + Gold + " ], ";
            str += "[ HeroID = " + HeroID + " ], ";
            str += "[ HeroNum = " + HeroNumber + " ] }";
        }
    }
}
