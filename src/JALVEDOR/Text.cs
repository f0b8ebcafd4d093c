/*
 * Helpers that find a C string's length in a byte buffer and format a list of convertible values
 * as text.
 */
#region

using System;
using System.Text;
using System.Collections.Generic;

#endregion

namespace JALVEDOR
{
    public static class Text
    {
        /// <summary>
        /// Returns the index of the first zero byte, which is the string length, or -1 when there
        /// is no zero byte, including for an empty array.
        /// </summary>
        public static int GetCStringSize(byte[] pArray)
        {
            int i = 0;
            for (; i < pArray.Length; i++)
            {
                if (pArray[i] == 0)
                {
                    break;
                }
            }
            if (i == pArray.Length)
            {
                i = -1;
            }
            return i;
        }

        public static string IntArrayToString<T>(IList<T> Array) where T : IConvertible
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < Array.Count; i++)
            {
                // Each item goes through Convert.ToInt32, so {1.6, 2} prints "[2, 2]".
                sb.Append(Convert.ToInt32(Array[i]).ToString());
                if (i < Array.Count - 1)
                {
                    sb.Append(", ");
                }
            }
            sb.Append("]");
                
            return sb.ToString();
        }
    }
}
