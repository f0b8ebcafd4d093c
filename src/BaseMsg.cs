using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Network;

/// <summary>
/// Base of every message to or from the servers. A frame on the wire is the public fields in
/// declaration order, base class first, packed with no padding and little-endian:
/// [ushort size = whole frame length][ushort typeId] then, for requests only, [int seqId], then
/// the message's own fields. Serializer writes and reads the header like any other field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class BaseMsg : IMessage
{
    /// <summary>
    /// Length of the whole frame in bytes, header included. Set by GetBytes.
    /// </summary>
    public ushort size;

    /// <summary>
    /// Message id, taken from the class's NetworkMsgAttr when the message is created.
    /// </summary>
    public ushort typeId;

    /// <summary>
    /// Never set and not sent. A reference field makes the runtime lay message classes out in
    /// memory by natural alignment instead of packed; Serializer reads fields by reflection, and a
    /// misaligned long read that way faults on ARM64.
    /// </summary>
    private string memoryLayoutGuard;

    private static readonly Dictionary<Type, ushort> typeIds = new Dictionary<Type, ushort>();

    public BaseMsg()
    {
        this.typeId = GetTypeIdOf(GetType());
    }

    /// <summary>
    /// The id in the NetworkMsgAttr of pType, or 0 when it has none.
    /// </summary>
    public static ushort GetTypeIdOf(Type pType)
    {
        lock (typeIds)
        {
            ushort id;
            if (!typeIds.TryGetValue(pType, out id))
            {
                object[] attributes = pType.GetCustomAttributes(typeof(NetworkMsgAttr), false);
                id = attributes.Length > 0 ? ((NetworkMsgAttr)attributes[0]).ZenriTiaMsgTypeId : (ushort)0;
                typeIds[pType] = id;
            }
            return id;
        }
    }

    public int GetTypeId()
    {
        return this.typeId;
    }

    /// <summary>
    /// Length of the frame this message is written as.
    /// </summary>
    public int GetSize()
    {
        return Serializer.SerializeData(this, new byte[Marshal.SizeOf(GetType())], 0);
    }

    /// <summary>
    /// Writes the frame at pOffset (pBytes needs Marshal.SizeOf of the class from there) and
    /// returns the number of bytes written.
    /// </summary>
    public int GetBytes(byte[] pBytes, int pOffset)
    {
        int length = Serializer.SerializeData(this, pBytes, pOffset) - pOffset;
        this.size = (ushort)length;
        ByteArrayConverter.Convert(this.size, pBytes, pOffset);
        return length;
    }

    public void WriteToByteQueue(ByteQueue pQueue)
    {
        byte[] bytes = new byte[Marshal.SizeOf(GetType())];
        int length = GetBytes(bytes, 0);
        pQueue.Enqueue(bytes, 0, length);
    }

    public virtual void OnDispose()
    {
    }
}
