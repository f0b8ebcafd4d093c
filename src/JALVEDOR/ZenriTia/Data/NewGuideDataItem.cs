/*
 * Holds one guide item's ID, level and count, read from the ID, Lvl and Num attributes, and
 * formats them for logging.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class NewGuideDataItem {


		public int ID {
			get; 
			protected set;
		}
		
		public int Level {
			get; 
			protected set;
		}
		
		public int Num {
			get; 
			protected set;
		}
		
		public void Load(XmlElement pXmlElem)
		{
			this.ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "ID");
			this.Level = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lvl");
			this.Num = XmlHelper.ReadIntegerAttribute(pXmlElem, "Num");
		}
		
		/// <summary>
		/// Example output for ID 5, level 2 and count 10: " { [ ID = 5 ], [ Level = 2 ], [ Num = 10
		/// ] }".
		/// </summary>
		public override string ToString ()
		{
			
			string r = " { ";
			{
				r += "[ ID = " + this.ID + " ], ";
				r += "[ Level = " + this.Level + " ], ";
				r += "[ Num = " + this.Num + " ] }";
			}
			return r;
		}
	}
}
