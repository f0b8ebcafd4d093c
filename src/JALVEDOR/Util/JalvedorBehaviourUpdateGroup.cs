/*
 * Keeps behaviours in insertion order and, on each Update, passes the time object to every enabled
 * one. Duplicates are allowed and update twice, and Remove drops only the first match.
 */
#region

using System.Collections.Generic;

#endregion

namespace JALVEDOR.Util
{
    public class JalvedorBehaviourUpdateGroup
    {
        protected List<IUpdatableJalvedorBehaviour> jalvedorBehaviourList;

        public JalvedorBehaviourUpdateGroup()
        {
            jalvedorBehaviourList = new List<IUpdatableJalvedorBehaviour>();
        }

        public void AddMonoBehaviour(IUpdatableJalvedorBehaviour pBehaviour)
        {
            jalvedorBehaviourList.Add(pBehaviour);
        }

        public void RemoveMonoBehaviour(IUpdatableJalvedorBehaviour pBehaviour)
        {
            jalvedorBehaviourList.Remove(pBehaviour);
        }

        public virtual void Update(ITime pTime)
        {
            // Count is read on each pass, so behaviours added during the loop are updated in the
            // same call.
            for (int i = 0; i < jalvedorBehaviourList.Count; ++i)
            {
                if (jalvedorBehaviourList[i].IsEnabled)
                {
                    jalvedorBehaviourList[i].UpdateMonoBehaviour(pTime);
                }
            }
        }
    }
}
