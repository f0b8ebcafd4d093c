/*
 * Converts between objects with public fields and flat byte arrays by reflection. SerializeData
 * walks the public instance fields in layout-offset order and writes them into a caller-supplied
 * buffer, recursing into nested objects and fixed-size arrays, and returns the next free index.
 * GetSize and GetObjectSize add up the byte count a type is expected to take, so a caller can size
 * that buffer. BytesToStructEX goes the other way: it creates an instance, and LoopSetValue fills
 * its fields in the same offset order, with getArrayFromByteArray reading array fields. Array
 * lengths come from the SizeConst of a MarshalAs attribute on the field.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;

namespace JALVEDOR.ZenriTia.Network
{
    public static class Serializer
    {

        /// <summary>
        /// Returns the index just past the last byte written. Nested objects and arrays are written
        /// in place by recursion, each step continuing from the index the previous one returned.
        /// The buffer is not bounds-checked here, so it must be large enough for the whole object.
        /// </summary>
        public static int SerializeData(object pObj, byte[] pBuffer, int pStart)
        {
            Type ObjType = pObj.GetType();
            FieldInfo[] sortedFields = ObjType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            // Fields are ordered by their marshalled offset rather than by the order GetFields
            // returns, which is not guaranteed. LoopSetValue sorts the same way, so reader and
            // writer agree. Marshal.OffsetOf throws for a type without sequential or explicit
            // layout.
            Array.Sort<FieldInfo>(sortedFields, (f1, f2) =>
            {
                IntPtr offset1 = Marshal.OffsetOf(ObjType, f1.Name);
                IntPtr offset2 = Marshal.OffsetOf(ObjType, f2.Name);

                if (offset1.ToInt32() > offset2.ToInt32()) {
                    return 1;
                }
                else if (offset1.ToInt32() < offset2.ToInt32()) {
                    return -1;
                }
                return 0;
            });

            for (int i = 0; i < sortedFields.Length; ++i)
            {
                FieldInfo vField = sortedFields[i];

                object vObj = vField.GetValue(pObj);

                pStart = SerializeGeneralObject(vField, vObj, pBuffer, pStart);
            }

            return pStart;

        }

        /// <summary>
        /// Dispatches on the runtime type of the value, not the field's declared type. A null value
        /// throws at GetType. Type codes with no case here, such as String, Decimal or DateTime,
        /// write nothing and return pStart unchanged. fInfo is only used for arrays, where it
        /// supplies the MarshalAs length.
        /// </summary>
        private static int SerializeGeneralObject(FieldInfo fInfo, object pObj, byte[] pBuffer, int pStart)
        {
            switch (Type.GetTypeCode(pObj.GetType()))
            {
                case TypeCode.UInt16:
                    {

                        pStart = ByteArrayConverter.Convert((UInt16)pObj, pBuffer, pStart);

                    }
                    break;
                case TypeCode.Int16:
                    {
                        pStart = ByteArrayConverter.Convert((Int16)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.Single:
                    {
                        pStart = ByteArrayConverter.Convert((Single)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.UInt32:
                    {
                        pStart = ByteArrayConverter.Convert((UInt32)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.Int32:
                    {
                        pStart = ByteArrayConverter.Convert((Int32)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.Double:
                    {
                        pStart = ByteArrayConverter.Convert((Double)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.UInt64:
                    {
                        // Mended: was written as a 4-byte float; now the 8 bytes the reader takes.
                        pStart = ByteArrayConverter.Convert((UInt64)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.Int64:
                    {
                        pStart = ByteArrayConverter.Convert((Int64)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.Boolean:
                    {
                        pStart = ByteArrayConverter.Convert((Boolean)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.Byte:
                    {
                        pStart = ByteArrayConverter.Convert((Byte)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.Char:
                    {
                        pStart = ByteArrayConverter.Convert((Char)pObj, pBuffer, pStart);
                    }
                    break;
                case TypeCode.SByte:
                    {
                        pStart = ByteArrayConverter.Convert((SByte)pObj, pBuffer, pStart);
                    }
                    break;
                // Arrays go through SerializeArray; any other object or struct is written field by
                // field through SerializeData.
                case TypeCode.Object:
                    {
                        if (pObj.GetType().IsArray)
                        {
                            pStart = SerializeArray(fInfo, pObj, pBuffer, pStart);
                        }
                        else
                        {
                            pStart = SerializeData(pObj, pBuffer, pStart);
                        }
                    }
                    break;
            }
            return pStart;
        }

        /// <summary>
        /// Writes exactly SizeConst elements, whatever the array's real length. With SizeConst 4, a
        /// 6-element array writes items 0 to 3, and a 3-element array throws at GetValue(3).
        /// Elements are passed on with a null FieldInfo, so each must be a primitive or a non-array
        /// object. Without the attribute nothing is written and pStart comes back unchanged.
        /// </summary>
        private static int SerializeArray(FieldInfo fInfo, object pObj, byte[] pBuffer, int pStart)
        {
            Type type = fInfo.FieldType;
            if (type.IsArray)
            {

                MarshalAsAttribute[] objAttrArr = (MarshalAsAttribute[])fInfo.GetCustomAttributes(typeof(MarshalAsAttribute), false);
                if (objAttrArr != null && objAttrArr.Length > 0)
                {
                    int nLength = objAttrArr[0].SizeConst;
                    Array pArr = (Array)pObj;
                    for (int i = 0; i < nLength; ++i)
                    {
                        pStart = SerializeGeneralObject(null, pArr.GetValue(i), pBuffer, pStart);
                    }
                }
                else
                {
                    // not supported
                }
            }
            return pStart;
        }

        /// <summary>
        /// Adds 2 for 16-bit fields, 4 for 32-bit and Single, 8 for 64-bit and Double, and 1 for
        /// Boolean, Char and the byte types; Object fields are passed to GetObjectSize, and other
        /// type codes add 0. Order does not matter for a sum, so no sort is done. Example: a struct
        /// of Int16, Double and Byte gives 2 + 8 + 1 = 11, not its padded marshalled size.
        /// </summary>
        public static int GetSize(Type pType)
        {
            FieldInfo[] vFields = pType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            int size = 0;
            for (int i = 0; i < vFields.Length; ++i)
            {
                FieldInfo vField = vFields[i];
                switch (Type.GetTypeCode(vField.FieldType))
                {
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        {
                            size += 2;
                        }
                        break;
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Single:
                        {
                            size += 4;
                        }
                        break;
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Double:
                        {
                            // Mended: was 4; these are written and read as 8 bytes.
                            size += 8;
                        }
                        break;
                    case TypeCode.Boolean:
                    case TypeCode.Char:
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                        {
                            size += 1;
                        }
                        break;
                    case TypeCode.Object:
                        {
                            size += GetObjectSize(vField);
                        }
                        break;
                }
            }

            return size;
        }

        /// <summary>
        /// A non-array field counts as GetSize of its type. An array counts as SizeConst times the
        /// element size: an Int32[] with SizeConst 4 gives 4 * 4 = 16, and a struct element uses
        /// GetSize of that struct. An array without a MarshalAs attribute counts as 0, as
        /// SerializeArray writes nothing for it.
        /// </summary>
        public static int GetObjectSize(FieldInfo fInfo)
        {
            int size = 0;

            Type type = fInfo.FieldType;
            if (type.IsArray)
            {
                MarshalAsAttribute[] objAttrArr = (MarshalAsAttribute[])fInfo.GetCustomAttributes(typeof(MarshalAsAttribute), false);
                if (objAttrArr != null && objAttrArr.Length > 0)
                {
                    int nLength = objAttrArr[0].SizeConst;
                    Type eleType = type.GetElementType();// 数组元素类型
                    // Mended: a primitive element has no fields of its own; it takes the bytes it is written as.
                    int nEleSize = eleType.IsPrimitive ? (eleType == typeof(bool) || eleType == typeof(char) ? 1 : Marshal.SizeOf(eleType)) : GetSize(eleType);
                    size = nLength * nEleSize;
                }
                else
                {
                    // not supported
                }
            }
            else
            {
                size = GetSize(type);
            }

            return size;
        }

        /// <summary>
        /// Builds an object of strcutType from bytes starting at index 0, and gives null for a null
        /// type. The true argument lets Activator use a non-public parameterless constructor. A
        /// value type comes back boxed, and LoopSetValue fills that box in place.
        /// </summary>
        public static Object BytesToStructEX(Byte[] bytes, Type strcutType)
        {
            if (strcutType == null)
                return null;


            object structObj = Activator.CreateInstance(strcutType, true);
            if (structObj == null)
            {
                return null;
            }

            LoopSetValue(ref structObj, bytes);

            return structObj;
        }


        /// <summary>
        /// Reads fields in the same offset order SerializeData writes them, moving start_index by
        /// each field's width. thisBoxed is held as object so that FieldInfo.SetValue changes the
        /// boxed struct itself rather than a copy.
        /// </summary>
        private static void LoopSetValue(ref object thisBoxed, byte[] bytes)
        {
            Type ObjType = thisBoxed.GetType();
            int start_index = 0;
            FieldInfo[] fields = ObjType.GetFields();
            Array.Sort<FieldInfo>(fields, (f1, f2) =>
            {
                IntPtr offset1 = Marshal.OffsetOf(ObjType, f1.Name);
                IntPtr offset2 = Marshal.OffsetOf(ObjType, f2.Name);

                if (offset1.ToInt32() > offset2.ToInt32()) {
                    return 1;
                }
                else if (offset1.ToInt32() < offset2.ToInt32()) {
                    return -1;
                }
                return 0;
            });

            foreach (FieldInfo field in fields)
            {
                // Each field is read inside its own try. An exception, such as a read past the end
                // of bytes, is swallowed; the field keeps its prior value and the loop goes on to
                // the next field.
                try
                {
                    TypeCode tmpTypeCode = Type.GetTypeCode(field.FieldType);//得到字段类型编码
                    switch (tmpTypeCode)
                    {
                        case TypeCode.Single:
                            {
                                float tmpValue = BitConverter.ToSingle(bytes, start_index);
                                field.SetValue(thisBoxed, tmpValue);
                                start_index += 4;
                            }
                            break;
                        case TypeCode.Int32:
                            {
                                int tmpValue = BitConverter.ToInt32(bytes, start_index);
                                field.SetValue(thisBoxed, tmpValue);
                                start_index += 4;
                            }
                            break;
                        case TypeCode.UInt32:
                            {
                                UInt32 tmpValue = BitConverter.ToUInt32(bytes, start_index);
                                field.SetValue(thisBoxed, tmpValue);
                                start_index += 4;
                            }
                            break;
                        case TypeCode.Int16:
                            {
                                Int16 tmpValue = BitConverter.ToInt16(bytes, start_index);
                                field.SetValue(thisBoxed, tmpValue);
                                start_index += 2;
                            }
                            break;
                        case TypeCode.UInt16:
                            {
                                UInt16 tmpValue = BitConverter.ToUInt16(bytes, start_index);
                                field.SetValue(thisBoxed, tmpValue);
                                start_index += 2;
                            }
                            break;
                        case TypeCode.Int64:
                            {
                                Int64 tmpValue = BitConverter.ToInt64(bytes, start_index);
                                field.SetValue(thisBoxed, tmpValue);
                                start_index += 8;
                            }
                            break;
                        case TypeCode.UInt64:
                            {
                                UInt64 tmpValue = BitConverter.ToUInt64(bytes, start_index);
                                field.SetValue(thisBoxed, tmpValue);
                                start_index += 8;
                            }
                            break;
                        case TypeCode.Double:
                            {
                                double tmpValue = BitConverter.ToDouble(bytes, start_index);
                                field.SetValue(thisBoxed, tmpValue);
                                start_index += 8;
                            }
                            break;
                        case TypeCode.Byte:
                            {
                                Byte tmpValue = bytes[start_index];
                                field.SetValue(thisBoxed, tmpValue);
                                start_index++;
                            }
                            break;
                        case TypeCode.SByte:
                            {
                                sbyte tmpValue = (sbyte)bytes[start_index];
                                field.SetValue(thisBoxed, tmpValue);
                                start_index++;
                            }
                            break;
                        // Mended: Boolean and Char had no case, so they were skipped without
                        // moving past their byte; they are one byte, as written.
                        case TypeCode.Boolean:
                            // Any non-zero byte reads as true.
                            field.SetValue(thisBoxed, bytes[start_index++] != 0);
                            break;
                        case TypeCode.Char:
                            // The byte is widened to a char, so only codes 0 to 255 can come back.
                            field.SetValue(thisBoxed, (char)bytes[start_index++]);
                            break;
                        case TypeCode.Object:
                            {
                                if (field.FieldType.IsArray)
                                {
                                    // An array already in the field is reused and filled in place;
                                    // otherwise getArrayFromByteArray creates one. If the field
                                    // has no SizeConst above 0, the field is set to null and
                                    // start_index does not move.
                                    Array pArray = (field.GetValue(thisBoxed)) as Array;
                                    pArray = getArrayFromByteArray(bytes, ref start_index, field, pArray);
                                    field.SetValue(thisBoxed, pArray);
                                }
                                else if (field.FieldType != null)
                                {
                                    // A nested object gets its own copy of the next
                                    // Marshal.SizeOf(field type) bytes, which the recursive call
                                    // reads from index 0, and start_index then moves by that same
                                    // count. Example: a nested struct of two Int32 fields copies 8
                                    // bytes and advances 8. A null field is first created with
                                    // Activator.
                                    object vSubField = (field.GetValue(thisBoxed));
                                    if (vSubField == null)
                                    {
                                        vSubField = Activator.CreateInstance(field.FieldType);
                                    }
                                    int nStructSize = Marshal.SizeOf((field.FieldType));
                                    byte[] vTempByteArr = new byte[nStructSize];
                                    System.Array.Copy(bytes, start_index, vTempByteArr, 0, nStructSize);
                                    LoopSetValue(ref vSubField, vTempByteArr);
                                    field.SetValue(thisBoxed, vSubField);
                                    start_index += nStructSize;
                                }
                            }
                            break;
                        default:
                            break;

                    }//switch

                }
                catch (Exception) { }
            }//foreach
        }

        /// <summary>
        /// Returns the filled array and moves offset past it by Marshal.SizeOf of the element type
        /// for each element. A new array gets SizeConst elements, but a pArray passed in keeps its
        /// own length. A null field, or no SizeConst above 0, returns null and leaves offset alone.
        /// Example: a UInt16[] with SizeConst 3 at offset 10 reads bytes 10-11, 12-13 and 14-15 and
        /// leaves offset at 16.
        /// </summary>
        public static System.Array getArrayFromByteArray(byte[] bytes, ref int offset, FieldInfo field, System.Array pArray)
        {
            if (field == null)
                return null;

            int arraySize = -1;
            object[] varAttrs = field.GetCustomAttributes(false);
            for (int i = 0; i < varAttrs.Length; i++)
            {
                MarshalAsAttribute marshalAttrTemp = varAttrs[i] as MarshalAsAttribute;
                if (marshalAttrTemp != null)
                {
                    arraySize = marshalAttrTemp.SizeConst;
                    break;
                }
            }
            if (arraySize <= 0)
            {
                return null;
            }


            Type type = field.FieldType.GetElementType();
            Array result = pArray;
            if (result == null)
            {
                result = Array.CreateInstance(type, arraySize);
            }
            int eleSize = Marshal.SizeOf(type);
            byte[] subBytes = new byte[eleSize];
            for (int i = 0; i < result.Length; i++)
            {

                // Each element's bytes are copied to subBytes first so that the conversions below
                // can read from index 0.
                Array.Copy(bytes, offset, subBytes, 0, eleSize);
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Byte:
                        result.SetValue(subBytes[0], i);
                        break;
                    case TypeCode.SByte:
                        result.SetValue((SByte)subBytes[0], i);
                        break;
                    case TypeCode.Single:
                        {
                            float tmpValue = BitConverter.ToSingle(subBytes, 0);
                            result.SetValue(tmpValue, i);
                        }
                        break;
                    case TypeCode.Int32:
                        {
                            int tmpValue = BitConverter.ToInt32(subBytes, 0);
                            result.SetValue(tmpValue, i);
                        }
                        break;
                    case TypeCode.UInt32:
                        {
                            UInt32 tmpValue = BitConverter.ToUInt32(subBytes, 0);
                            result.SetValue(tmpValue, i);
                        }
                        break;
                    case TypeCode.Int16:
                        {
                            Int16 tmpValue = BitConverter.ToInt16(subBytes, 0);
                            result.SetValue(tmpValue, i);
                        }
                        break;
                    case TypeCode.UInt16:
                        {
                            UInt16 tmpValue = BitConverter.ToUInt16(subBytes, 0);
                            result.SetValue(tmpValue, i);
                        }
                        break;
                    case TypeCode.Int64:
                        {
                            Int64 tmpValue = BitConverter.ToInt64(subBytes, 0);
                            result.SetValue(tmpValue, i);
                        }
                        break;
                    case TypeCode.UInt64:
                        {
                            UInt64 tmpValue = BitConverter.ToUInt64(subBytes, 0);
                            result.SetValue(tmpValue, i);
                        }
                        break;
                    case TypeCode.Double:
                        {
                            double tmpValue = BitConverter.ToDouble(subBytes, 0);
                            result.SetValue(tmpValue, i);
                        }
                        break;
                    // Element types with no case here, such as structs, are filled by LoopSetValue
                    // from the element's bytes, starting from the value already in the array if
                    // there is one.
                    default:
                        {
                            object subNormal = result.GetValue(i);
                            if (subNormal == null)
                                subNormal = Activator.CreateInstance(type);

                            if (subNormal == null) {
                                continue;
                            }
                            Array.Copy(bytes, offset, subBytes, 0, eleSize);
                            LoopSetValue(ref subNormal, subBytes);
                            result.SetValue(subNormal, i);
                        }
                        break;
                }
                offset += eleSize;
            }

            return result;
        }
    }    
}
