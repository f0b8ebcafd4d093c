using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class TextHelper
    {
        //Controlling text colors using NGUI's special syntax
        //These colors should be used everywhere, for consistency
        private const string moneyGreen = "[00FF00]";
        /// <summary>
        /// These are NGUI colour tags. Each use must be closed with colorEnd, or the colour carries
        /// on into the following text.
        /// </summary>
        private const string juiceBlue = "[00AAFF]";

        //Apply to the end of a specific coloring, to return to default font color
        private const string colorEnd = "[-]";

		public TextHelper()
		{
		}

		public static string GetText (int pTextEntryID)
		{
			return Data.GameData.Instance.Textdata.GetTextEntry (pTextEntryID).Text;
		}

        public static string GetText (int pTextEntryID1, int pTextEntryID2)
        {
            // The two entries are joined with a single space.
            return Data.GameData.Instance.Textdata.GetTextEntry (pTextEntryID1).Text + " " + Data.GameData.Instance.Textdata.GetTextEntry (pTextEntryID2).Text;
        }

        public static string GetPluralText (int pTextEntryID, int pQuantity)
        {
            Data.TextDataEntry entry = Data.GameData.Instance.Textdata.GetTextEntry (pTextEntryID);

            // Only a quantity of exactly 1 counts as singular, so 0 and negative counts take the
            // plural. Entries with no plural always fall back to Text.
            bool selectSingular = (pQuantity == 1 || string.IsNullOrEmpty (entry.Plural));
            string chosen = selectSingular ? entry.Text : entry.Plural;

            return chosen;
        }

		public static string GetDescription (int pTextEntryID)
		{
			return Data.GameData.Instance.Textdata.GetTextEntry (pTextEntryID).Description;
		}

        public static string GetFormattedText (int pBaseTextEntryID, params object[] pFormatObjects)
        {
            string formattedText = Data.GameData.Instance.Textdata.GetTextEntry (pBaseTextEntryID).Text;
            // string.Format throws FormatException if the entry names a placeholder index beyond
            // the length of pFormatObjects.
            return string.Format (formattedText, pFormatObjects);
        }

        public static string GetDividedText (object a, object b)
        {
            //Quotient: a/b
            return string.Format (GetText (1830), a, b);
        }

        public static string GetNextTextArrow (object a, object b)
        {
            //Used for specifying an UPDATE on a value.
            //e.g. 5 Stars -> 7 Stars (basically UPDATE an old line in the same column instead of ADDING a second value)
            return string.Format (GetText (1844) ,a , b);
        }

        public static string GetNextTextAdd (object a, object b)
        {
            //Used for specifying a new value that should be added
            return string.Format (GetText (1843), a , b);
        }

        public static string AddPercentSign (object a)
        {
            return string.Format (GetText (1842), a);
        }

        public static string addMoneyColorFormat (object a)
        {
            // ToString is called on a directly, so a must not be null.
            return moneyGreen + a.ToString () + colorEnd;
        }   

        public static string addJuiceColorFormat (object a)
        {
            return juiceBlue + a.ToString () + colorEnd;
        }

        /// <summary>
        /// Format time seconds to days, hours, and, minutes and seconds
        /// </summary>
        /// <param name="time">time seconds</param>
        /// <param name="length">length of unit, 0=all,1=days,2=hours,3=mins</param>
        /// <returns></returns>
        public static string FormateTimeTrim(long time, int length)
        {
            // With length 0, 3661 gives "1h1m1s", 3601 gives "1h00m1s" and 86400 gives
            // "1d00h00m00s". Only zero fields are padded to two digits.
            string ret = string.Empty;
            // Each field is taken from the total seconds, so hours wrap at 24 and minutes and
            // seconds wrap at 60.
            long day = time / 3600L / 24;
            long hour = time / 3600L % 24;
            long minute = time / 60 % 60;
            long second = time % 60;
            int unit = 1;

            if (day > 0) { ret += day.ToString() + "d"; unit++; }
            if (length != 0 && unit > length) { return ret; }

            // Once the time reaches an hour, every smaller unit is written, using "00" for a zero
            // value, so no unit in between is skipped.
            if (time >= 3600) {
                if (hour > 0) { ret += hour.ToString() + "h"; }
                else { ret += "00h"; }
                unit++;
            }
            if (length != 0 && unit > length) { return ret; }

            if (time >= 60) {
                if (minute > 0) { ret += minute.ToString() + "m"; }
                else { ret += "00m"; }
                unit++;
            }
            if (length != 0 && unit > length) { return ret; }

            // A zero or negative time passes every branch without writing anything and returns an
            // empty string.
            if (time > 0) {
                if(second > 0) { ret += second.ToString() + "s"; }
                else { ret += "00s"; ; }
            }
                

            return ret;
        }
    }
}
