/*
 * Turns a recorded battle into bytes and back. Serialize writes a four-byte version, one kind
 * byte, the clock, the synchronization checks and then the kind's own fields through WriteContent.
 * Deserialize reads in the same order, picks the subclass from the kind byte and lets it read its
 * fields through ReadContent, so both sides must stay in step. The protected helpers give
 * subclasses count-prefixed lists, points and nullable int maps, and each count is checked on
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// A recorded battle: the clock of every frame plus what the battle type needs to play it
	/// again. Written as a version, a kind byte and the kind's own fields, in a binary stream.
	/// </summary>
	public abstract class ReplayData
	{
		/// <summary>
		/// Raised whenever the stored layout changes; an older or newer file is refused as
		/// WrongVersion.
		/// </summary>
		public const int VERSION = 1;

		public enum SerializationResult
		{
			Success,
			/// <summary>
			/// OK has the same value as Success, so a result compares equal to either one.
			/// </summary>
			OK = Success,
			Error,
			WrongVersion
		}

		protected enum Kind : byte
		{
			/// <summary>
			/// These byte values are stored in files; changing one makes files written with the old
			/// value come back as Error.
			/// </summary>
			PlayerBase = 1,
			FightClub = 2
		}

		protected ReplayData()
		{
			TimeData = new ReplayTimeData();
			SynchronizationData = new ReplaySynchronizationData();
		}

		public ReplayTimeData TimeData { get; private set; }

		public ReplaySynchronizationData SynchronizationData { get; private set; }

		protected abstract Kind DataKind { get; }

		protected abstract void WriteContent(BinaryWriter pWriter);

		protected abstract void ReadContent(BinaryReader pReader);

		public void Serialize(MemoryStream pStream)
		{
			// The writer is never disposed, because disposing a BinaryWriter closes its stream and
			// SerializeToFile still needs the stream for ToArray. The Flush below pushes out
			// anything still buffered.
			BinaryWriter writer = new BinaryWriter(pStream);
			writer.Write(VERSION);
			writer.Write((byte)DataKind);
			TimeData.Write(writer);
			SynchronizationData.Write(writer);
			WriteContent(writer);
			writer.Flush();
		}

		public void SerializeToFile(string pFilePath)
		{
			MemoryStream stream = new MemoryStream();
			Serialize(stream);
			File.WriteAllBytes(pFilePath, stream.ToArray());
		}

		/// <summary>
		/// pData is null unless the result is Success.
		/// </summary>
		public static SerializationResult Deserialize(MemoryStream pStream, out ReplayData pData)
		{
			pData = null;
			try
			{
				BinaryReader reader = new BinaryReader(pStream);
				// Reading starts at the stream's current position, and any version other than 1
				// stops here before the kind byte is read.
				if (reader.ReadInt32() != VERSION)
				{
					return SerializationResult.WrongVersion;
				}

				ReplayData data;
				switch ((Kind)reader.ReadByte())
				{
				case Kind.PlayerBase:
					data = new PlayerBaseReplayData();
					break;
				case Kind.FightClub:
					data = new FightClubReplayData();
					break;
				// Any kind byte other than 1 or 2, including 0, ends here with pData still null.
				default:
					return SerializationResult.Error;
				}

				data.TimeData.Read(reader);
				data.SynchronizationData.Read(reader);
				data.ReadContent(reader);
				pData = data;
				return SerializationResult.Success;
			}
			catch (EndOfStreamException)
			{
				// A stream cut short, for example one holding only the version and kind byte, ends
				// here and leaves pData null.
				return SerializationResult.Error;
			}
			catch (IOException)
			{
				return SerializationResult.Error;
			}
			catch (InvalidDataException)
			{
				return SerializationResult.Error;
			}
		}

		public static SerializationResult DeserializeFromFile(string pFilePath, out ReplayData pData)
		{
			pData = null;
			if (!File.Exists(pFilePath))
			{
				return SerializationResult.Error;
			}
			return Deserialize(new MemoryStream(File.ReadAllBytes(pFilePath)), out pData);
		}

		#region Helpers for the kinds
		protected static void WriteList<T>(BinaryWriter pWriter, IList<T> pList, Action<BinaryWriter, T> pWriteItem)
		{
			pWriter.Write(pList.Count);
			for (int i = 0; i < pList.Count; i++)
			{
				pWriteItem(pWriter, pList[i]);
			}
		}

		protected static void ReadList<T>(BinaryReader pReader, IList<T> pList, Func<BinaryReader, T> pReadItem)
		{
			pList.Clear();
			int count = ReadCount(pReader);
			for (int i = 0; i < count; i++)
			{
				pList.Add(pReadItem(pReader));
			}
		}

		protected static int ReadCount(BinaryReader pReader)
		{
			int count = pReader.ReadInt32();
			// The bound is the whole stream length in bytes, not what is left after the current
			// position. For a 200-byte stream, a count of 201 throws and 200 passes.
			if (count < 0 || count > pReader.BaseStream.Length)
			{
				throw new InvalidDataException("bad list length " + count);
			}
			return count;
		}

		protected static void WritePoint(BinaryWriter pWriter, Point2D pPoint)
		{
			pWriter.Write(pPoint.x);
			pWriter.Write(pPoint.y);
		}

		protected static Point2D ReadPoint(BinaryReader pReader)
		{
			// x is read before y, the same order WritePoint writes them.
			int x = pReader.ReadInt32();
			return new Point2D(x, pReader.ReadInt32());
		}

		protected static void WriteIntMap(BinaryWriter pWriter, Dictionary<int, int> pMap)
		{
			// A leading bool marks null, so ReadIntMap can give back null rather than an empty
			// map.
			pWriter.Write(pMap != null);
			if (pMap != null)
			{
				pWriter.Write(pMap.Count);
				foreach (KeyValuePair<int, int> kvp in pMap)
				{
					pWriter.Write(kvp.Key);
					pWriter.Write(kvp.Value);
				}
			}
		}

		protected static Dictionary<int, int> ReadIntMap(BinaryReader pReader)
		{
			if (!pReader.ReadBoolean())
			{
				return null;
			}
			Dictionary<int, int> map = new Dictionary<int, int>();
			int count = ReadCount(pReader);
			for (int i = 0; i < count; i++)
			{
				int key = pReader.ReadInt32();
				// A key that appears twice keeps its last value instead of throwing.
				map[key] = pReader.ReadInt32();
			}
			return map;
		}
		#endregion
	}
}
