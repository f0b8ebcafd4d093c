/*
 * Collects the values a battle reports under each check id and stores them in a binary stream.
 * AddCheck appends values to the list for an id. Write puts down the number of ids, then for each
 * id its string key, its value count and its tagged values, and Read rebuilds the same dictionary
 * from that layout. Each value is written as a one-byte type tag followed by its payload, so most
 * values read back with the type they had.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// The values a battle reported at each synchronization check, in order, per check id. A
	/// replay compares its own values against these (ReplaySynchronizationValidator).
	/// </summary>
	public class ReplaySynchronizationData
	{
		/// <summary>
		/// The tag is the member's position stored as a byte, from Null 0 through Point2D 12, so
		/// inserting or reordering members changes what stored files mean.
		/// </summary>
		private enum ValueType : byte
		{
			Null,
			Int,
			UInt,
			Long,
			Short,
			Byte,
			Bool,
			Float,
			Double,
			String,
			Vector3,
			SerializableVector3,
			Point2D
		}

		private Dictionary<string, List<object>> synchronizationData = new Dictionary<string, List<object>>();

		public IEnumerable<KeyValuePair<string, List<object>>> SynchronizationData
		{
			// Hands out the live dictionary and its lists, so changing a list through it changes
			// what Write stores.
			get { return synchronizationData; }
		}

		public void AddCheck(string pCheckId, object[] pDataList)
		{
			List<object> values;
			if (!synchronizationData.TryGetValue(pCheckId, out values))
			{
				values = new List<object>();
				synchronizationData.Add(pCheckId, values);
			}
			// Repeated calls with one id append in call order: AddCheck("hp", [5]) then
			// AddCheck("hp", [3, 4]) leaves [5, 3, 4]. A null pDataList makes AddRange throw
			// ArgumentNullException, and for a new id the empty list has already been added by
			// then.
			values.AddRange(pDataList);
		}

		public void Write(BinaryWriter pWriter)
		{
			pWriter.Write(synchronizationData.Count);
			foreach (KeyValuePair<string, List<object>> kvp in synchronizationData)
			{
				// The key goes out as a length-prefixed string, which ReadString in Read expects.
				pWriter.Write(kvp.Key);
				pWriter.Write(kvp.Value.Count);
				foreach (object value in kvp.Value)
				{
					WriteValue(pWriter, value);
				}
			}
		}

		public void Read(BinaryReader pReader)
		{
			synchronizationData.Clear();
			int keyCount = ReadCount(pReader);
			for (int i = 0; i < keyCount; i++)
			{
				string key = pReader.ReadString();
				int valueCount = ReadCount(pReader);
				// valueCount has already passed ReadCount, so the capacity can be no larger than
				// the stream's length.
				List<object> values = new List<object>(valueCount);
				for (int j = 0; j < valueCount; j++)
				{
					values.Add(ReadValue(pReader));
				}
				// The indexer lets a key repeated in the stream overwrite its earlier list instead
				// of throwing.
				synchronizationData[key] = values;
			}
		}

		private static int ReadCount(BinaryReader pReader)
		{
			int count = pReader.ReadInt32();
			if (count < 0 || count > pReader.BaseStream.Length)
			{
				throw new InvalidDataException("bad check count " + count);
			}
			return count;
		}

		/// <summary>
		/// Values keep their type, since a check compares with Equals (an int never equals a long).
		/// </summary>
		private static void WriteValue(BinaryWriter pWriter, object pValue)
		{
			if (pValue == null) { pWriter.Write((byte)ValueType.Null); }
			else if (pValue is int) { pWriter.Write((byte)ValueType.Int); pWriter.Write((int)pValue); }
			else if (pValue is uint) { pWriter.Write((byte)ValueType.UInt); pWriter.Write((uint)pValue); }
			else if (pValue is long) { pWriter.Write((byte)ValueType.Long); pWriter.Write((long)pValue); }
			else if (pValue is short) { pWriter.Write((byte)ValueType.Short); pWriter.Write((short)pValue); }
			else if (pValue is byte) { pWriter.Write((byte)ValueType.Byte); pWriter.Write((byte)pValue); }
			else if (pValue is bool) { pWriter.Write((byte)ValueType.Bool); pWriter.Write((bool)pValue); }
			else if (pValue is float) { pWriter.Write((byte)ValueType.Float); pWriter.Write((float)pValue); }
			else if (pValue is double) { pWriter.Write((byte)ValueType.Double); pWriter.Write((double)pValue); }
			else if (pValue is string) { pWriter.Write((byte)ValueType.String); pWriter.Write((string)pValue); }
			else if (pValue is Vector3)
			{
				pWriter.Write((byte)ValueType.Vector3);
				// A Vector3 is stored as the same three floats as a SerializableVector3; only the
				// tag keeps the two apart on read.
				ReplayInputData.WriteVector(pWriter, new SerializableVector3((Vector3)pValue));
			}
			else if (pValue is SerializableVector3)
			{
				pWriter.Write((byte)ValueType.SerializableVector3);
				ReplayInputData.WriteVector(pWriter, (SerializableVector3)pValue);
			}
			else if (pValue is Point2D)
			{
				Point2D point = (Point2D)pValue;
				pWriter.Write((byte)ValueType.Point2D);
				pWriter.Write(point.x);
				pWriter.Write(point.y);
			}
			else
			{
				// Anything else is kept by its text, which is what a check can still compare.
				pWriter.Write((byte)ValueType.String);
				// Such a value reads back as a string, so it no longer Equals a value of its
				// original type.
				pWriter.Write(pValue.ToString());
			}
		}

		private static object ReadValue(BinaryReader pReader)
		{
			switch ((ValueType)pReader.ReadByte())
			{
			case ValueType.Null: return null;
			case ValueType.Int: return pReader.ReadInt32();
			case ValueType.UInt: return pReader.ReadUInt32();
			case ValueType.Long: return pReader.ReadInt64();
			case ValueType.Short: return pReader.ReadInt16();
			case ValueType.Byte: return pReader.ReadByte();
			case ValueType.Bool: return pReader.ReadBoolean();
			case ValueType.Float: return pReader.ReadSingle();
			case ValueType.Double: return pReader.ReadDouble();
			case ValueType.String: return pReader.ReadString();
			case ValueType.Vector3: return ReplayInputData.ReadVector(pReader).ToVector3();
			case ValueType.SerializableVector3: return ReplayInputData.ReadVector(pReader);
			case ValueType.Point2D:
				int x = pReader.ReadInt32();
				return new Point2D(x, pReader.ReadInt32());
			default:
				// When reading goes through ReplayData.Deserialize, this exception is reported as
				// Error.
				throw new InvalidDataException("unknown check value type");
			}
		}
	}
}
