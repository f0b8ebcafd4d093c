/*
 * Extension helpers for AStarList and List that filter, add and visit items in place without
 * building new collections. The removal helpers test each element with a predicate and remove
 * those that fail, re-testing the same index after each removal. The add helpers reserve room for
 * the whole source before copying the items that pass. The List helpers pad with a repeated value
 * and reverse by swapping in place.
 */
namespace JALVEDOR.Util.ListExtensions {

    using System;
    using System.Collections.Generic;
    using JALVEDOR.AI;

    public static class ListExtensions {
        /// <summary>
        /// Walks in enumeration order, runs the action on the first item meeting the condition and
        /// then stops; if no item matches, nothing happens.
        /// </summary>
        public static void ApplyToFirst<T>(this JALVEDOR.ZenriTia.AI.AStarList<T> pList, Func<T, bool> pCondition, Action<T> pAction) {
            foreach (T each in pList) {
                if (pCondition(each)) {
                    pAction(each);
                    return;
                }
            }
        }

        public static void FastRemoveUnless<T>(this JALVEDOR.ZenriTia.AI.AStarList<T> pList, Func<T, bool> pCondition) {
            for (int i = 0; i < pList.Count; i++) {
                if (!pCondition(pList[i])) {
                    // The post-decrement makes the next pass test index i again, so whatever item
                    // now occupies that slot after the removal is checked before moving on.
                    pList.RemoveAtIgnoreOrdering(i--);
                }
            }
        }

        /// <summary>
        /// Same filter as above, but the predicate also receives a caller-supplied argument with
        /// each item.
        /// </summary>
        public static void FastRemoveUnless<T, PARAM>(this JALVEDOR.ZenriTia.AI.AStarList<T> pList, Func<T, PARAM, bool> pCondition, PARAM pConditionParameters) {
            for (int i = 0; i < pList.Count; i++) {
                if (!pCondition(pList[i], pConditionParameters)) {
                    pList.RemoveAtIgnoreOrdering(i--);
                }
            }
        }

        public static void WithCallbackFastRemoveUnless<T>(this JALVEDOR.ZenriTia.AI.AStarList<T> pList, Func<T, bool> pCondition, Action<T> pOnRemoveCallback) {
            for (int i = 0; i < pList.Count; i++) {
                if (!pCondition(pList[i])) {
                    // The callback sees the item before it is removed, while it is still at index
                    // i.
                    pOnRemoveCallback(pList[i]);
                    pList.RemoveAtIgnoreOrdering(i--);
                }
            }
        }

        public static void AddRangeIf<T, U>(this JALVEDOR.ZenriTia.AI.AStarList<T> pList, IList<U> pSource, Func<T, bool> pCondition) where U : T {
            // Reserves room for every source item, the most that can pass, so the adds below need
            // no further growth.
            pList.PrepareToAdd(pSource.Count);
            for (int i = 0; i < pSource.Count; i++) {
                if (pCondition(pSource[i])) {
                    pList.Add(pSource[i]);
                }
            }
        }

        public static void AddRangeIf<T, U, PARAM>(this JALVEDOR.ZenriTia.AI.AStarList<T> pList, IList<U> pSource, Func<T, PARAM, bool> pCondition, PARAM pConditionParameters) where U : T{
            pList.PrepareToAdd(pSource.Count);
            for (int i = 0; i < pSource.Count; i++) {
                if (pCondition(pSource[i], pConditionParameters)) {
                    pList.Add(pSource[i]);
                }
            }
        }

        public static void PadWith<T>(this List<T> pList, int pCount, T pValue) {
            // Grows capacity once to exactly what is needed: with Count 3, Capacity 4 and pCount
            // 5, Capacity becomes 8 and the five adds never reallocate.
            if (pList.Capacity - pList.Count < pCount) {
                pList.Capacity = pList.Count + pCount;
            }
            for (int i = 0; i < pCount; i++) {
                pList.Add(pValue);
            }
        }

        public static void Reverse_NoHeapAlloc<T>(this List<T> list) {
            int count = list.Count;
            // Swaps mirrored pairs over the first half: for 5 items it swaps 0 with 4 and 1 with
            // 3, leaving the middle item in place, and an empty or one-item list is untouched.
            for (int i = 0; i < count / 2; ++i) {
                T temp = list[i];
                list[i] = list[count - i - 1];
                list[count - i - 1] = temp;
            }
        }

        public static void ForEach<T>(this JALVEDOR.ZenriTia.AI.AStarList<T> pList, Action<T> pAction) {
            foreach(T each in pList) {
                pAction(each);
            }
        }
    }
}
