/*
 * Holds one reward table loaded from an XML element. Load reads the KindID attribute and builds
 * one DefensiveBattleRewardDataItem per child element whose name starts with "Reward", keeping
 * them in document order in Items. GetRewardDataItem then finds an item by its ID with a linear
 * scan. Each item reads its own ID, TextId, Name and Image attributes.
 */
using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
    public class DefensiveBattleRewardData
    {
        public DefensiveBattleRewardData()
        {
        }

        public int KindID { get; protected set; }

        public DefensiveBattleRewardDataItem[] Items { get; protected set; }

        /// <summary>
        /// Returns the first item whose ID equals pRewardId, so with duplicate IDs the earlier one
        /// in the document wins; returns null if Load has not run or nothing matches.
        /// </summary>
        public DefensiveBattleRewardDataItem GetRewardDataItem(int pRewardId)
        {
            if (this.Items == null)
            {
                return null;
            }

            DefensiveBattleRewardDataItem rewardData = null;
            for (int idx = 0; idx < this.Items.Length; ++idx)
            {
                if (this.Items[idx].ID == pRewardId)
                {
                    rewardData = this.Items[idx];
                    break;
                }
            }

            return rewardData;
        }

        public void Load(System.Xml.XmlElement pXmlElem)
        {
            this.KindID = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");

            // The array is sized by the same prefix match as the loop, one slot per "Reward" child.
            int rewardCount = XmlHelper.CountChildElements(pXmlElem, "Reward", XmlHelper.NameComparison.StartsWith);
            this.Items = new DefensiveBattleRewardDataItem[rewardCount];
            // Write position into Items; it advances only for matched children, so non-element
            // nodes and other child names leave no gaps.
            int rewardIndex = 0;
            XmlNodeList childList = pXmlElem.ChildNodes;
            foreach (XmlNode node in childList)
            {
                if (node is XmlElement)
                {
                    XmlElement childElm = (node as XmlElement);
                    // This is a prefix test, so a child named like "RewardItem" is taken too; it
                    // must stay the same test the count above uses, or the array gets null slots
                    // or overflows.
                    if (childElm.Name.StartsWith("Reward"))
                    {
                        DefensiveBattleRewardDataItem reward = new DefensiveBattleRewardDataItem();
                        reward.Load(childElm);
                        this.Items[rewardIndex] = reward;
                        rewardIndex++;
                    }
                }
            }
        }
    }

    public class DefensiveBattleRewardDataItem
    {
        public DefensiveBattleRewardDataItem()
        {
        }

        public int ID { get; protected set; }

        public int TextId { get; protected set; }

        public string Name { get; protected set; }

        public string Image { get; protected set; }

        public void Load(System.Xml.XmlElement pXmlElem)
        {
            this.ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "ID");
            this.TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
            this.Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
            this.Image = XmlHelper.ReadStringAttribute(pXmlElem, "Image");
        }
    }
}
