/*
 * Loads the whole corps configuration from an XML string. Root attributes give the name and the
 * create and invite costs, and each root "List" element becomes a CorpsData stored at the array
 * index given by its KindID. GetCorpData then reads that array by kind.
 */
using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class CorpsDataBag
	{
		private CorpsData[] corpsDataArray;

		public CorpsDataBag ()
		{
		}
		
		public string Name { get; protected set; }
		public int CreateMoney { get; protected set; }
		public int InviteMoney { get; protected set; }
		
		
        /// <summary>
        /// 获取军团数据
        /// </summary>
        /// <param name="pKindID"></param>
        /// <returns></returns>
        public CorpsData GetCorpData(int pKindID)
        {
            if (corpsDataArray == null)
            {
                return null;
            }
            // Returns null for negative or too-large kinds, and also for any kind whose slot was
            // never filled.
            if (pKindID < corpsDataArray.Length && pKindID >= 0)
            {
                return corpsDataArray[pKindID];
            }

            return null;
        }
		
		
        public void LoadFromXML(string pXmlString)
        {
			XmlDocument doc = new XmlDocument();
			// With no resolver, the parser does not fetch external DTDs or entities referenced by
			// the string.
			doc.XmlResolver = null;
			doc.LoadXml(pXmlString);

			XmlElement rootElement = doc.DocumentElement;
				
			this.Name = XmlHelper.ReadStringAttribute( rootElement, "Name", string.Empty );
			this.CreateMoney = XmlHelper.ReadIntegerAttribute( rootElement, "CreateMoney" );
			this.InviteMoney = XmlHelper.ReadIntegerAttribute( rootElement, "InviteMoney" );
			
			int childKindListCount = XmlHelper.CountChildElements(rootElement, "List", XmlHelper.NameComparison.Equals);
			// The array size is the count of List elements, so KindIDs must run from 0 to count
			// minus one. With two lists, KindIDs 0 and 1 fit, while a KindID of 2 throws
			// IndexOutOfRangeException. A repeated KindID overwrites one slot and leaves another
			// null.
			corpsDataArray = new CorpsData[childKindListCount];
			
			XmlNodeList rootChildNodes = rootElement.ChildNodes;
			foreach( XmlNode node in rootChildNodes )
			{
				if( node is XmlElement )
				{
					XmlElement element = (XmlElement)node;
					
					if( element.Name.Equals( "List" ) )
					{
						//数据类型列表
                        CorpsData tmpCorpData = new CorpsData();                      
						tmpCorpData.Load( element );
						corpsDataArray[tmpCorpData.KindID] = tmpCorpData;					
                    }
                }
			}
		}
		
	}
}
