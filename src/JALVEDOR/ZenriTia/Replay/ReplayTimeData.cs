using System.Collections.Generic;
using System.IO;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// The battle clock as recorded: the time at the start and one entry per updated frame.
	/// </summary>
	public class ReplayTimeData
	{
		public class TimeData
		{
			public TimeData(int pFrame, float pDelta, float pTime)
			{
				Frame = pFrame;
				Delta = pDelta;
				Time = pTime;
			}

			public int Frame { get; private set; }
			public float Delta { get; private set; }
			public float Time { get; private set; }
		}

		private List<TimeData> frames = new List<TimeData>();

		public ReplayTimeData()
		{
			StartTime = new TimeData(0, 0f, 0f);
		}

		public TimeData StartTime { get; private set; }

		public int FrameCount { get { return frames.Count; } }

		public void SetStartTime(ITime pTime)
		{
			StartTime = new TimeData(pTime.CurrentFrame, pTime.DeltaTime, pTime.Time);
		}

		public void AddFrame(ITime pTime)
		{
			frames.Add(new TimeData(pTime.CurrentFrame, pTime.DeltaTime, pTime.Time));
		}

		/// <summary>
		/// An index past the last frame gives the last frame (or the start time when nothing was
		/// recorded), so a clock that has run out keeps its final values.
		/// </summary>
		public TimeData GetTimeData(int pIndex)
		{
			if (frames.Count == 0 || pIndex < 0)
			{
				return StartTime;
			}
			return frames[System.Math.Min(pIndex, frames.Count - 1)];
		}

		public void Write(BinaryWriter pWriter)
		{
			Write(pWriter, StartTime);
			pWriter.Write(frames.Count);
			foreach (TimeData timeData in frames)
			{
				Write(pWriter, timeData);
			}
		}

		public void Read(BinaryReader pReader)
		{
			StartTime = ReadTimeData(pReader);
			int count = pReader.ReadInt32();
			if (count < 0 || count > pReader.BaseStream.Length)
			{
				throw new InvalidDataException("bad frame count " + count);
			}
			frames.Clear();
			for (int i = 0; i < count; i++)
			{
				frames.Add(ReadTimeData(pReader));
			}
		}

		private static void Write(BinaryWriter pWriter, TimeData pTimeData)
		{
			pWriter.Write(pTimeData.Frame);
			pWriter.Write(pTimeData.Delta);
			pWriter.Write(pTimeData.Time);
		}

		private static TimeData ReadTimeData(BinaryReader pReader)
		{
			int frame = pReader.ReadInt32();
			float delta = pReader.ReadSingle();
			return new TimeData(frame, delta, pReader.ReadSingle());
		}
	}
}
