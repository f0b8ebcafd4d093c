/*
 * Holds one wave table loaded from XML. Load creates a DefensiveBattleWaveDataItem for each child
 * element whose name starts with "Wave", in document order, and GetDataItem finds one by ID. Each
 * item reads only its ID, Name and Image attributes.
 */
using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
    public class DefensiveBattleWaveData
    {
        public DefensiveBattleWaveData()
        {
        }

        public int KindID { get; protected set; }

        public DefensiveBattleWaveDataItem[] Items { get; protected set; }

        /// <summary>
        /// Linear scan returning the first item with a matching ID, or null when none matches; Load
        /// must have run first, as Items is not null-checked here.
        /// </summary>
        public DefensiveBattleWaveDataItem GetDataItem(int pWaveID)
        {
            DefensiveBattleWaveDataItem dItem = null;
            foreach (DefensiveBattleWaveDataItem item in Items)
            {
                if (pWaveID == item.ID)
                {
                    dItem = item;
                    break;
                }
            }
            return dItem;
        }

        public void Load(System.Xml.XmlElement pXmlElem)
        {
            this.KindID = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");

            // Sized by the same prefix match as the loop, one slot per "Wave" child.
            int count = XmlHelper.CountChildElements(pXmlElem, "Wave", XmlHelper.NameComparison.StartsWith);
            this.Items = new DefensiveBattleWaveDataItem[count];
            // Next free slot in Items; incremented only after a matched child is stored.
            int index = 0;
            XmlNodeList childList = pXmlElem.ChildNodes;
            foreach (XmlNode node in childList)
            {
                if (node is XmlElement)
                {
                    XmlElement childElm = (node as XmlElement);
                    // Must match the prefix passed to CountChildElements above; a mismatch leaves
                    // trailing null slots or runs past the array's end.
                    if (childElm.Name.StartsWith("Wave"))
                    {
                        DefensiveBattleWaveDataItem reward = new DefensiveBattleWaveDataItem();
                        reward.Load(childElm);
                        this.Items[index] = reward;
                        index++;
                    }
                }
            }
        }
    }

    public class DefensiveBattleWaveDataItem
    {
        public DefensiveBattleWaveDataItem()
        {
        }

        public int ID { get; protected set; }

        public string Name { get; protected set; }

        public string Image { get; protected set; }

        public void Load(System.Xml.XmlElement pXmlElem)
        {
            this.ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "ID");
            this.Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
            this.Image = XmlHelper.ReadStringAttribute(pXmlElem, "Image");
        }
    }
}
