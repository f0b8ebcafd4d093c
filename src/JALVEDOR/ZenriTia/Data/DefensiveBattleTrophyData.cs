/*
 * Holds one trophy table loaded from XML and answers lookups by trophy key. Load keeps one
 * DefensiveBattleTrophyDataItem per child element whose name starts with "Trophy", in document
 * order. GetTrophyImage and GetTrophyDescriptionID each scan Items for the first item whose Key
 * matches and return one field of it. Each item reads Key, Name, Image and DescriptionID from its
 * own attributes.
 */
using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
    public class DefensiveBattleTrophyData
    {
        public DefensiveBattleTrophyData()
        {
        }

        public int KindID { get; protected set; }

        public DefensiveBattleTrophyDataItem[] Items { get; protected set; }

        /// <summary>
        /// Expects Load to have run, since Items is iterated without a null check; the key match is
        /// an exact, case-sensitive string equality, and an unknown key yields String.Empty.
        /// </summary>
        public string GetTrophyImage(string pKey)
        {
            string image = String.Empty;
            foreach (DefensiveBattleTrophyDataItem item in Items)
            {
                if (pKey == item.Key)
                {
                    image = item.Image;
                    break;
                }
            }
            return image;
        }

        /// <summary>
        /// Uses the same scan as GetTrophyImage; a key with no match yields 0, which looks the same
        /// to a caller as an item whose DescriptionID is 0.
        /// </summary>
        public int GetTrophyDescriptionID(string pKey)
        {
            int descID = 0;
            foreach (DefensiveBattleTrophyDataItem item in Items)
            {
                if (pKey == item.Key)
                {
                    descID = item.DescriptionID;
                    break;
                }
            }
            return descID;
        }

        public void Load(System.Xml.XmlElement pXmlElem)
        {
            this.KindID = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");

            // Sized by the same prefix match as the loop, one slot per "Trophy" child.
            int trophyCount = XmlHelper.CountChildElements(pXmlElem, "Trophy", XmlHelper.NameComparison.StartsWith);
            this.Items = new DefensiveBattleTrophyDataItem[trophyCount];
            // Advances only for matched children, so Items is filled densely from index 0.
            int trophyIndex = 0;
            XmlNodeList childList = pXmlElem.ChildNodes;
            foreach (XmlNode node in childList)
            {
                if (node is XmlElement)
                {
                    XmlElement childElm = (node as XmlElement);
                    if (childElm.Name.StartsWith("Trophy"))
                    {
                        DefensiveBattleTrophyDataItem reward = new DefensiveBattleTrophyDataItem();
                        reward.Load(childElm);
                        this.Items[trophyIndex] = reward;
                        trophyIndex++;
                    }
                }
            }
        }
    }

    public class DefensiveBattleTrophyDataItem
    {
        public DefensiveBattleTrophyDataItem()
        {
        }

        public string Key { get; protected set; }

        public string Name { get; protected set; }

        public string Image { get; protected set; }

        public int DescriptionID { get; protected set; }

        public void Load(System.Xml.XmlElement pXmlElem)
        {
            this.Key = XmlHelper.ReadStringAttribute(pXmlElem, "Key");
            this.Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
            this.Image = XmlHelper.ReadStringAttribute(pXmlElem, "Image");
            this.DescriptionID = XmlHelper.ReadIntegerAttribute(pXmlElem, "DescriptionID");
        }
    }
}
