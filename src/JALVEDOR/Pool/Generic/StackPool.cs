/*
 * Keeps a LIFO stack of reusable T instances. Acquire pops the most recently recycled one, or
 * calls the allocator when the stack is empty. Recycle pushes an instance back. Clear, which
 * Dispose also runs, empties the stack and passes each popped element to the destructor when one
 * was supplied.
 */
using System;
using System.Collections.Generic;

namespace JALVEDOR.Pool.Generic
{
    public class StackPool<T> : IDisposable
    {
        private Func<T> elementAllocator;
        private Action<T> elementDestructor;
        private Stack<T> pool;

        public StackPool(Func<T> pAllocator, Action<T> pDestructor=null)
        {
            elementAllocator=pAllocator;
            elementDestructor=pDestructor;
            pool=new Stack<T>();
        }

        public T Acquire()
        {
            if (pool.Count>0)
            {
                return pool.Pop();
            }
            else
            {
                return elementAllocator();
            }
        }

        /// <summary>
        /// Nothing checks for duplicates, so recycling one instance twice lets two later Acquire
        /// calls return the same object.
        /// </summary>
        public void Recycle(T pList)
        {
            pool.Push(pList);
        }

        public void Clear()
        {
            if (elementDestructor!=null)
            {
                while (pool.Count>0)
                {
                    elementDestructor(pool.Pop());
                }
            }
            else
            {
                // With no destructor, pooled elements are just dropped from the stack.
                pool.Clear();
            }
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
