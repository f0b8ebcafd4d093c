using System;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.AI
{
    /// <summary>
    /// A List with the extra operations the path finder and the battle code use on their reusable
    /// buffers: reserving capacity up front, removing without keeping order, truncating, popping
    /// from the end. The battle code names it AI.AStarList; the global AStarList derives from it.
    /// </summary>
    public class AStarList<T> : List<T>
    {
        public delegate int CompareFunc(T pLeft, T pRight);

        public AStarList()
        {
        }

        public AStarList(int pCapacity) : base(pCapacity)
        {
        }

        /// <summary>
        /// Makes sure at least pCapacity elements fit without reallocating.
        /// </summary>
        public void Reserve(int pCapacity)
        {
            if (Capacity < pCapacity)
            {
                Capacity = pCapacity;
            }
        }

        /// <summary>
        /// Makes sure pCount more elements fit without reallocating.
        /// </summary>
        public void PrepareToAdd(int pCount)
        {
            Reserve(Count + pCount);
        }

        /// <summary>
        /// Removes the element at pIndex by moving the last element into its place.
        /// </summary>
        public void RemoveAtIgnoreOrdering(int pIndex)
        {
            int last = Count - 1;
            if (pIndex != last)
            {
                this[pIndex] = this[last];
            }
            RemoveAt(last);
        }

        /// <summary>
        /// Keeps only the first pCount elements.
        /// </summary>
        public void Truncate(int pCount)
        {
            if (pCount < Count)
            {
                RemoveRange(pCount, Count - pCount);
            }
        }

        /// <summary>
        /// Removes and returns the last element.
        /// </summary>
        public T Pop()
        {
            int last = Count - 1;
            T result = this[last];
            RemoveAt(last);
            return result;
        }

        /// <summary>
        /// Sets the element at pIndex, first growing the list with default values if it is shorter.
        /// </summary>
        public void ReplaceWithExpansion(int pIndex, T pItem)
        {
            while (Count <= pIndex)
            {
                Add(default(T));
            }
            this[pIndex] = pItem;
        }

        public void Sort(CompareFunc pCompare)
        {
            Sort(new Comparison<T>(pCompare));
        }
    }
}
