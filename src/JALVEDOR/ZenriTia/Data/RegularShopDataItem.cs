/*
 * Holds one regular shop entry's Id and HolidayId, with 0 passed as the HolidayId fallback, and
 * formats both for logging.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class RegularShopDataItem
	{
		public int Id {
			get; 
			protected set;
		}

		public int HolidayId{
			get; 
			protected set;
		}

		public void Load(XmlElement pXmlElem)
		{
			this.Id = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id");
			this.HolidayId = XmlHelper.ReadIntegerAttribute (pXmlElem, "HolidayId", 0);
		}
		
		public override string ToString ()
		{
			
			string r = " { ";
			{
				r += "[ Id = " + this.Id + ", HolidayId = " + this.HolidayId + " ] }";
			}
			return r;
		}
	}

}
