/*
 * Holds the input recorded during a battle and stores it in a binary stream. Write puts down three
 * count-prefixed sections in a fixed order: ground presses, then ground drags, then per-frame
 * accelerations. Read expects exactly that order and clears each list before refilling it. Vectors
 * go out as three floats through WriteVector and ReadVector, which ReplaySynchronizationData also
 * uses.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// The live input of a battle: ground presses and drags keyed by frame, and the acceleration
	/// read on each frame (list index = frame).
	/// </summary>
	public class ReplayInputData
	{
		public class GroundPressedData
		{
			public GroundPressedData(int pFrame, bool pIsDown, SerializableVector3 pPosition)
			{
				Frame = pFrame;
				IsDown = pIsDown;
				Position = pPosition;
			}

			public int Frame { get; private set; }
			public bool IsDown { get; private set; }
			public SerializableVector3 Position { get; private set; }
		}

		public class GroundDraggedData
		{
			public GroundDraggedData(int pFrame, SerializableVector3 pPosition)
			{
				Frame = pFrame;
				Position = pPosition;
			}

			public int Frame { get; private set; }
			public SerializableVector3 Position { get; private set; }
		}

		public ReplayInputData()
		{
			GroundPressedDataList = new List<GroundPressedData>();
			GroundDraggedDataList = new List<GroundDraggedData>();
			AccelerationList = new List<SerializableVector3>();
		}

		public List<GroundPressedData> GroundPressedDataList { get; private set; }
		public List<GroundDraggedData> GroundDraggedDataList { get; private set; }
		public List<SerializableVector3> AccelerationList { get; private set; }

		/// <summary>
		/// A frame with nothing recorded reads as no acceleration.
		/// </summary>
		public Vector3 GetAcceleration(int pFrame)
		{
			// With three accelerations recorded, frames 0 to 2 return them, while frame 3 or -1
			// gives zero.
			if (pFrame < 0 || pFrame >= AccelerationList.Count)
			{
				return Vector3.zero;
			}
			return AccelerationList[pFrame].ToVector3();
		}

		public void Write(BinaryWriter pWriter)
		{
			// Each press takes 17 bytes: a four-byte frame, a one-byte flag and a 12-byte vector.
			pWriter.Write(GroundPressedDataList.Count);
			foreach (GroundPressedData data in GroundPressedDataList)
			{
				pWriter.Write(data.Frame);
				pWriter.Write(data.IsDown);
				WriteVector(pWriter, data.Position);
			}
			// Drags follow presses with no separator, so Read must consume the press section
			// exactly before it reads this count.
			pWriter.Write(GroundDraggedDataList.Count);
			foreach (GroundDraggedData data in GroundDraggedDataList)
			{
				pWriter.Write(data.Frame);
				WriteVector(pWriter, data.Position);
			}
			pWriter.Write(AccelerationList.Count);
			foreach (SerializableVector3 acceleration in AccelerationList)
			{
				WriteVector(pWriter, acceleration);
			}
		}

		public void Read(BinaryReader pReader)
		{
			// Clearing first means a Read into an already filled instance replaces its contents
			// instead of appending to them.
			GroundPressedDataList.Clear();
			int count = ReadCount(pReader);
			for (int i = 0; i < count; i++)
			{
				int frame = pReader.ReadInt32();
				bool isDown = pReader.ReadBoolean();
				GroundPressedDataList.Add(new GroundPressedData(frame, isDown, ReadVector(pReader)));
			}
			GroundDraggedDataList.Clear();
			count = ReadCount(pReader);
			for (int i = 0; i < count; i++)
			{
				int frame = pReader.ReadInt32();
				GroundDraggedDataList.Add(new GroundDraggedData(frame, ReadVector(pReader)));
			}
			AccelerationList.Clear();
			count = ReadCount(pReader);
			for (int i = 0; i < count; i++)
			{
				AccelerationList.Add(ReadVector(pReader));
			}
		}

		private static int ReadCount(BinaryReader pReader)
		{
			int count = pReader.ReadInt32();
			// The bound is the total stream length in bytes, so a negative or oversized count
			// throws InvalidDataException before any list is filled. ReplayData.Deserialize turns
			// that exception into Error.
			if (count < 0 || count > pReader.BaseStream.Length)
			{
				throw new InvalidDataException("bad input count " + count);
			}
			return count;
		}

		public static void WriteVector(BinaryWriter pWriter, SerializableVector3 pVector)
		{
			pWriter.Write(pVector.x);
			pWriter.Write(pVector.y);
			pWriter.Write(pVector.z);
		}

		public static SerializableVector3 ReadVector(BinaryReader pReader)
		{
			// The fields are read x, y, z, the order WriteVector writes them, 12 bytes in all.
			SerializableVector3 vector;
			vector.x = pReader.ReadSingle();
			vector.y = pReader.ReadSingle();
			vector.z = pReader.ReadSingle();
			return vector;
		}
	}
}
