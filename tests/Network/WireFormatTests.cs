/*
 * Tests that messages survive the trip to and from bytes. One test round-trips every field type
 * through GetBytes and Serializer.BytesToStructEX. One checks the 8-byte header a request writes
 * to a ByteQueue and decodes the frame back with ZenriTiaMessageProcessor. One checks that
 * ServerConnection drops a frame with an unregistered id and still raises OnMessageReceived for
 * the frames queued after it. All three tests share the one processor instance.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Network;
using Xunit;

namespace Tests.Network
{
    /// <summary>
    /// Pack = 1 lays the fields out with no padding, so the expected sizes below are plain sums of
    /// field sizes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EveryFieldRecord
    {
        public long L;
        public ulong UL;
        public double D;
        public char C;
        /// <summary>
        /// U1 marshals the bool as one byte instead of the default 4-byte form, which the 26-byte
        /// record size relies on.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] public bool B;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class EveryFieldMsg : BaseRequestMsg
    {
        public char C; public byte U8; public sbyte I8; public short I16; public ushort U16; public int I32; public uint U32;
        public long I64; public ulong U64; public float F; public double D; public bool B;
        /// <summary>
        /// SizeConst fixes the marshaled array at 3 bytes and 2 records, so these arrays must keep
        /// exactly those lengths.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] Bytes = new byte[3];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] public EveryFieldRecord[] Records = new EveryFieldRecord[2];
        public EveryFieldRecord Record;
    }

    public class WireFormatTests
    {
        private static readonly ZenriTiaMessageProcessor processor = new ZenriTiaMessageProcessor();

        [Fact]
        public void EveryFieldTypeRoundTripsThroughSerializer()
        {
            var record = new EveryFieldRecord { L = -5_000_000_000, UL = ulong.MaxValue - 1, D = -2.5, B = true, C = 'Z' };
            var msg = new EveryFieldMsg { seqId = 9, U8 = 200, I8 = -100, I16 = -30000, U16 = 60000, I32 = -7, U32 = 4_000_000_000,
                I64 = long.MinValue + 1, U64 = ulong.MaxValue, F = 1.25f, D = Math.PI, B = true, C = 'q', Record = record };
            msg.Bytes[2] = 7;
            msg.Records[1] = record;

            // The buffer is sized from the marshaled layout, so GetBytes has room for the whole
            // message.
            byte[] frame = new byte[Marshal.SizeOf(typeof(EveryFieldMsg))];
            int length = msg.GetBytes(frame, 0);
            var back = (EveryFieldMsg)Serializer.BytesToStructEX(frame, typeof(EveryFieldMsg));

            // 26 bytes: three 8-byte fields, then char and bool at one byte each.
            int recordSize = 8 + 8 + 8 + 1 + 1;
            // The first 4 + 4 bytes are the fields inherited from BaseRequestMsg. The sum is 133:
            // 55 bytes of fields and arrays, plus 78 for the three records (two in Records, one in
            // Record).
            Assert.Equal(4 + 4 + 1 + 1 + 2 + 2 + 4 + 4 + 8 + 8 + 4 + 8 + 1 + 1 + 3 + 3 * recordSize, length);
            Assert.Equal(recordSize, Serializer.GetSize(typeof(EveryFieldRecord)));
            Assert.Equal(length, Serializer.GetSize(typeof(EveryFieldMsg)));
            // The decoded size field must equal the number of bytes GetBytes wrote.
            Assert.Equal(length, back.size);
            Assert.Equal((9, (byte)200, (sbyte)-100, (short)-30000, (ushort)60000, -7, 4_000_000_000u), (back.seqId, back.U8, back.I8, back.I16, back.U16, back.I32, back.U32));
            Assert.Equal((long.MinValue + 1, ulong.MaxValue, 1.25f, Math.PI, true, 'q'), (back.I64, back.U64, back.F, back.D, back.B, back.C));
            // Only Bytes[2] was set, so the other two bytes come back as zero.
            Assert.Equal(new byte[] { 0, 0, 7 }, back.Bytes);
            Assert.Equal(record, back.Records[1]);
            Assert.Equal(record, back.Record);
        }

        [Fact]
        public void RequestFrameCarriesLengthIdAndSequenceAndDecodesBack()
        {
            MsgRegistry.Create();
            var request = MsgFactory.Create<MSG_REQUEST_PLAYERINFO>();
            request.UserId = 123456789012;
            request.seqId = 41;
            var queue = new ByteQueue();
            request.WriteToByteQueue(queue);

            // The header is read with Peek, so the bytes stay queued for the decode below.
            byte[] header = new byte[8];
            queue.Peek(header, 0, 8);
            // Bytes 0-1 hold the whole frame length. 16 fits an 8-byte header plus the 8-byte long
            // UserId.
            Assert.Equal(16, BitConverter.ToUInt16(header, 0));
            Assert.Equal(1005, BitConverter.ToUInt16(header, 2));
            Assert.Equal(41, BitConverter.ToInt32(header, 4));

            var decoded = NetMsg.Cast<MSG_REQUEST_PLAYERINFO>(processor.ReadMessageFromQueue(queue));
            Assert.Equal((41, 123456789012L, 1005), (decoded.seqId, decoded.UserId, decoded.GetTypeId()));
            // An empty queue shows the read consumed exactly one frame and nothing more.
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public void UnknownIdIsSkippedAndTheFramesAfterItReachTheConnection()
        {
            MsgRegistry.Create();
            var connection = new ServerConnection(processor);
            var received = new System.Collections.Generic.List<IMessage>();
            connection.OnMessageReceived += (pMsg, pConn) => received.Add(pMsg);
            // Reflection reaches the connection's private receive buffer, so bytes can be fed
            // without a socket.
            var queue = (ByteQueue)typeof(ServerConnection).GetField("receiveBuffer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(connection);
            // A 7-byte frame: length 7 in bytes 0-1, id 0x270F (9999, little-endian) in bytes 2-3,
            // then 3 payload bytes. The whole frame has to be skipped.
            queue.Enqueue(new byte[] { 7, 0, 0x0F, 0x27, 1, 2, 3 }, 0, 7);
            new MSG_GAMESERVER_LOGINRESP { UserId = 55 }.WriteToByteQueue(queue);
            new MSG_RESP_ACTIVE().WriteToByteQueue(queue);
            // The argument is the number of bytes received, which is everything queued.
            typeof(ServerConnection).GetMethod("OnDataReceived", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(connection, new object[] { queue.Count });

            // Both known frames arrive, in the order they were queued.
            Assert.Equal(2, received.Count);
            Assert.Equal(55, NetMsg.Cast<MSG_GAMESERVER_LOGINRESP>(received[0]).UserId);
            Assert.IsType<MSG_RESP_ACTIVE>(received[1]);
        }
    }
}
