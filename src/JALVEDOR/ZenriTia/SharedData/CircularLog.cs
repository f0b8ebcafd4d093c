/*
 * A fixed-size log read newest first through GetItem. Once it is full, each Append overwrites the
 * oldest slot instead of growing.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData {
	public class CircularLog<T>
	{
		public CircularLog(int maxLength)
		{
			MaxLength = maxLength;
			list = new List<T>(maxLength);
		}

		public void Clear()
		{
			list.Clear();
			startIndex = 0;
		}

		public int MaxLength
		{
			get; 
			private set;
		}

		public int Length
		{
			get
			{
				return list.Count;
			}
		}

		public void Back()
		{
			startIndex--;
			if(startIndex < 0) {
				startIndex = Length - 1;
			}
		}

		public void Append(T item)
		{
			if(list.Count < MaxLength) {
				list.Insert(0, item);
			} else {
				// Example with MaxLength 3: after A, B and C the list is [C,B,A]. Appending D
				// moves the cursor to 2 and writes [C,B,D], so GetItem 0, 1, 2 reads D, C, B.
				Back();
				int index = GetIndex(0);
				list[index] = item;
			}
		}

		int GetIndex(int index)
		{
			//offest the index by the cursor,
			return (index + startIndex) % list.Count;
		}

		public T GetItem(int index)
		{
			return list[GetIndex(index)]; 
		}

		List<T> list;
		int startIndex;
	}
}
