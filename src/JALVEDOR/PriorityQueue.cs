using System;
// BinaryHeap-based priority-queue

namespace JALVEDOR
{
    //where T : class indicates to the compiler that
    //the pQueue should only be used with variable
    //of a _reference_ (i.e. class) type, not a value
    //(i.e. struct) type.  This is because we want to
    //be able to compare two instances of T for referential equality
    //in BubbleUpItem, and if T were a value type, the comparison
    //would be for value equality, which might not be what
    //we want.
    public class PriorityQueue<T>
    where T:class, IComparable<T>
    {
        /// <summary>
        /// Binary min-heap in array form. The children of i sit at 2i+1 and 2i+2, and no parent
        /// compares greater than its children, so index 0 holds the smallest item.
        /// </summary>
        private System.Collections.Generic.List<T> storage;

        public PriorityQueue(int pCapacity=32)
        {
            storage=new System.Collections.Generic.List<T>(pCapacity);
        }
        public int Count
        {
            get
            {
                return storage.Count;
            }
        }

        public void Clear()
        {
            storage.Clear();
        }

        public void Push(T pItem)
        {
            storage.Add(pItem);
            BubbleUpItemAtIndex(storage.Count-1);
        }

        public T Peek()
        {
            if (storage.Count==0)
            {
                return null;
            }
            return storage[0];
        }

        /// <summary>
        /// An empty queue yields null. Otherwise the last item fills the root hole and is sifted
        /// down toward the leaves.
        /// </summary>
        public T Pop()
        {
            if (storage.Count==0)
            {
                return null;
            }

            T result=storage[0];

            T temp=storage[storage.Count-1];
            storage.RemoveAt(storage.Count-1);

            //bubble down the alst element
            if (storage.Count>0)
            {
                int pos=0;
                // Indices at or above Count/2 are leaves; with 5 items, only 0 and 1 have
                // children.
                int half=storage.Count;
                {
                    half=half>>1;
                    int child;
                    while (pos<half)
                    {
                        child=(pos<<1)+1;
                        // A right child exists only when child+1 < Count; the smaller of the two
                        // children is picked.
                        if (child<(storage.Count-1))
                        {
                            if (storage[child].CompareTo(storage[child+1])>0)
                            {
                                child++;
                            }
                        }

                        // Stops on ties too, so equal items are not moved further down.
                        if (storage[child].CompareTo(temp)>=0)
                        {
                            break;
                        }
                        storage[pos]=storage[child];
                        pos=child;
                    }
                }
                storage[pos]=temp;
            }
            return result;
        }

        //the sift-up portion of binary heap. (opposite of sift down)
        public void BubbleUpItem(T pItem)
        {
            // Restores order after an item's key decreased; it only moves items toward the front.
            // An item not in the queue is ignored.
            BubbleUpItemAtIndex(FindItemIndex(pItem));
        }
        
        private int FindItemIndex(T pItem)
        {
            for (int i=0; i<storage.Count; i++)
            {
                // Reference equality, so an equal but distinct instance is not found. The search
                // is linear in Count.
                if (pItem==storage[i])
                {
                    return i;
                }
            }
            return -1;
        }

        // Move item at pIndex towards the front of the binary heap (bigger values toward the end)
        private void BubbleUpItemAtIndex(int pIndex)
        {
            if (pIndex<0 || pIndex>=storage.Count)
            {
                return;
            }
            
            T currentItem=storage[pIndex];
            // The parent of i is (i-1)/2, so 4 maps to 1 and 1 maps to 0. At index 0 the pIndex>0
            // test ends the loop.
            int parentIndex=(pIndex-1)/2;
            while ((pIndex>0) && (storage[parentIndex].CompareTo(currentItem)>0))
            {
                storage[pIndex]=storage[parentIndex];
                pIndex=parentIndex;
                parentIndex=(pIndex-1)/2;
            }
            storage[pIndex]=currentItem;
        }
    }
}
