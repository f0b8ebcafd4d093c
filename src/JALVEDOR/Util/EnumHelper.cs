using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using math = System.Math;

namespace JALVEDOR.Util
{
    /// <summary>
    /// This class contains static utility methods for converting between 
    /// enumeration values and serializable built-in values
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Cache of names and values per enum type. It is a plain Dictionary, so concurrent first
        /// use from several threads is not synchronized.
        /// </summary>
        private static Dictionary<Type, EnumInfo> cachedEnumInfo = new Dictionary<Type, EnumInfo>();

        public static bool IsEnum(System.Type pType)
        {
            // Throws NullReferenceException for types with no base type, such as interfaces and
            // object.
            return pType.BaseType.FullName == "System.Enum";
        }

        /// <summary>
        /// Converts a list into a string
        /// </summary>
        /// <returns>The string representation of the list</returns>
        /// <param name="pArray">The list to convert</param>
        /// <typeparam name="T"></typeparam>
        public static string ConcatListToString<T>(IList<T> pArray)
        {
            string str = "[";
            for (int i = 0; i < pArray.Count; ++i)
            {
                str += (i == 0) ? pArray[i].ToString() : ", " + pArray[i].ToString();
            }
            str += "]";
            return str;
        }

        #region enum to string conversion

        /// <summary>
        /// Enum.GetNames and Enum.GetValues are in the same ascending-value order, so an index into
        /// Names also selects from Values.
        /// </summary>
        private static EnumInfo GetEnumInfo<T>()
        {
            var enumType = typeof(T);
            EnumInfo output;
            if (!cachedEnumInfo.TryGetValue(enumType, out output))
            {
                // T must be an enum type, or Enum.GetNames throws ArgumentException.
                cachedEnumInfo.Add(enumType, output = new EnumInfo(Enum.GetNames(enumType), Enum.GetValues(enumType)));
            }
            return output;
        }

        /// <summary>
        /// Parses a string into the corresponding enumerator
        /// </summary>
        /// <param name="pEnumNameString">the enumerator's name as string</param>
        /// <param name="pOutput">the output enumerator</param>
        /// <returns>Whether the string is a correct name of one of the enumerators</returns>
        public static bool TryParse<T>(string pEnumNameString, out T pOutput)
        {
            var info = GetEnumInfo<T>();
            string[] enumNames = info.Names;
            // The match is exact and case-sensitive; numeric strings are not accepted.
            int index = Array.IndexOf(enumNames, pEnumNameString);
            if (index == -1)
            {
                pOutput = default(T);
                return false;
            }
            else
            {
                // Enum.GetValues returns a T[] at runtime, so this cast yields the typed array.
                T[] enumVals = info.Values as T[];
                pOutput = enumVals[index];
                return true;
            }
        }

        [Conditional("JALVEDOR_DEBUG")]
        [Conditional("JALVEDOR_RELEASE")]
        public static void PrintInvalidEnumError<T>(string pInvalidEnumNameString)
        {
        }

        private struct EnumInfo
        {
            public string[] Names;
            public Array Values;

            public EnumInfo(string[] pNames, Array pValues)
            {
                Names = pNames;
                Values = pValues;
            }
        }

        #endregion
    }
}
