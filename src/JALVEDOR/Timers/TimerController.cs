/*
 * Creates one hidden GameObject on first use, kept across scene loads, that carries a
 * TimerController component for each Timer. While enabled, each component forwards Unity's
 * per-frame delta to its Timer.
 */
using UnityEngine;
using JALVEDOR.Singleton;

namespace JALVEDOR.Timers
{
    internal class TimerController : MonoBehaviour
    {
        private static GameObject timerObject;
        internal Timer timer;
        
        static TimerController()
        {
            timerObject=new GameObject("_TimerController");
            GameObject.DontDestroyOnLoad(timerObject);
            // If SingletonHolder has not run Awake yet, its parent is null and the object stays at
            // the scene root.
            timerObject.transform.parent=SingletonHolder.PermanentGameObjectParent;
        }
        
        internal static TimerController CreateController(Timer pTimer)
        {
            TimerController timerController=timerObject.AddComponent<TimerController>();
            timerController.timer=pTimer;
            pTimer.timerController=timerController;
            return timerController;
        }
        
        private void Update()
        {
            // timer becomes null after Timer.Dispose, which stops any further forwarding.
            if (timer!=null)
            {
                timer.Update(Time.deltaTime);
            }
        }
    }
}
