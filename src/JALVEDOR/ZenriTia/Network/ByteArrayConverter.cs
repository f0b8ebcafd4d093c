/*
 * Writes one primitive value into a caller's byte array at a given index, in little-endian order
 * whatever the machine's own byte order is. Each method returns the index just after the bytes it
 * wrote, so calls chain: writing a UInt16 at 0 returns 2, and an Int32 written at 2 then returns
 * 6. Multi-byte values go through BinaryPrimitives on a span that starts at pStart, while
 * single-byte values are stored by plain indexing. No method grows the buffer, so a start index
 * too close to the end throws instead of writing partially.
 */
using System;
using System.Buffers.Binary;

namespace JALVEDOR.ZenriTia.Network
{
    /// <summary>
    /// Writes one value little-endian into a byte array at pStart and returns the index just past
    /// it, as Serializer threads it through the fields.
    /// </summary>
    public static class ByteArrayConverter
    {
        public static int Convert(UInt16 pValue, byte[] pBuffer, int pStart)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(pBuffer.AsSpan(pStart), pValue);
            return pStart + 2;
        }

        public static int Convert(Int16 pValue, byte[] pBuffer, int pStart)
        {
            BinaryPrimitives.WriteInt16LittleEndian(pBuffer.AsSpan(pStart), pValue);
            return pStart + 2;
        }

        /// <summary>
        /// Writes the float's 4-byte IEEE 754 bit pattern, not a rounded integer.
        /// </summary>
        public static int Convert(Single pValue, byte[] pBuffer, int pStart)
        {
            BinaryPrimitives.WriteSingleLittleEndian(pBuffer.AsSpan(pStart), pValue);
            return pStart + 4;
        }

        public static int Convert(UInt32 pValue, byte[] pBuffer, int pStart)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(pBuffer.AsSpan(pStart), pValue);
            return pStart + 4;
        }

        public static int Convert(Int32 pValue, byte[] pBuffer, int pStart)
        {
            BinaryPrimitives.WriteInt32LittleEndian(pBuffer.AsSpan(pStart), pValue);
            return pStart + 4;
        }

        /// <summary>
        /// Writes the double's 8-byte IEEE 754 bit pattern.
        /// </summary>
        public static int Convert(Double pValue, byte[] pBuffer, int pStart)
        {
            BinaryPrimitives.WriteDoubleLittleEndian(pBuffer.AsSpan(pStart), pValue);
            return pStart + 8;
        }

        public static int Convert(Int64 pValue, byte[] pBuffer, int pStart)
        {
            BinaryPrimitives.WriteInt64LittleEndian(pBuffer.AsSpan(pStart), pValue);
            return pStart + 8;
        }

        public static int Convert(UInt64 pValue, byte[] pBuffer, int pStart)
        {
            BinaryPrimitives.WriteUInt64LittleEndian(pBuffer.AsSpan(pStart), pValue);
            return pStart + 8;
        }

        /// <summary>
        /// One byte, 1 or 0.
        /// </summary>
        public static int Convert(Boolean pValue, byte[] pBuffer, int pStart)
        {
            pBuffer[pStart] = pValue ? (byte)1 : (byte)0;
            return pStart + 1;
        }

        public static int Convert(Byte pValue, byte[] pBuffer, int pStart)
        {
            pBuffer[pStart] = pValue;
            return pStart + 1;
        }

        /// <summary>
        /// One byte, as the packed layout marshals a char (ANSI).
        /// </summary>
        public static int Convert(Char pValue, byte[] pBuffer, int pStart)
        {
            // Only the low 8 bits of the UTF-16 code unit survive the cast, so any character above
            // 0xFF loses its high byte.
            pBuffer[pStart] = (byte)pValue;
            return pStart + 1;
        }

        public static int Convert(SByte pValue, byte[] pBuffer, int pStart)
        {
            // The cast keeps the two's-complement bits, so -1 is written as 0xFF.
            pBuffer[pStart] = (byte)pValue;
            return pStart + 1;
        }
    }
}
