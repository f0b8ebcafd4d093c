/*
 * Implements a repeating countdown driven by a per-timer TimerController component. That
 * component's Unity Update feeds frame time into Timer.Update, which raises Elapsed when the
 * countdown reaches zero and then refills it by one interval. Pause, Start and Stop work by
 * toggling the controller's enabled flag, which stops or resumes those updates. Dispose detaches
 * and destroys the controller.
 */
using UnityEngine;

namespace JALVEDOR.Timers
{
    public class Timer
    {
        public delegate void TimerElapsed(Timer pTimer);
        public event TimerElapsed Elapsed;

        internal TimerController timerController;
        private float timeInterval;
        private float timeCountdown;
        private float lastElapsedCallbackTime;

        public float TimeElapsed
        {
            get
            {
                // Uses unscaled real time, measured from construction until the first callback
                // that had a handler.
                return Time.realtimeSinceStartup-lastElapsedCallbackTime;
            }
        }

        public Timer(float pInterval)
        {
            timeInterval=pInterval;
            // Links the controller back through timerController before the countdown is set, so
            // updates can start on the next frame.
            TimerController.CreateController(this);
            timeCountdown=timeInterval;
            lastElapsedCallbackTime=Time.realtimeSinceStartup;
        }

        internal void Update(float pDeltaTime)
        {
            timeCountdown-=pDeltaTime;
            // Overshoot carries over: with interval 1, countdown 0.1 and delta 0.3, the countdown
            // reaches -0.2, fires, and refills to 0.8. At most one firing happens per update,
            // however large the delta.
            if (timeCountdown<=0)
            {
                if (Elapsed!=null)
                {
                    Elapsed(this);
                    lastElapsedCallbackTime=Time.realtimeSinceStartup;
                }
                
                // Callback can cause pause/stop behaviour,
                // which would freeze/reset the countdown.
                if (timeCountdown<=0f)
                {
                    timeCountdown+=timeInterval;
                }
            }
        }
        
        public void Pause(){
            timerController.enabled=false;
        }
        
        public void Start(){
            timerController.enabled=true;
        }
        
        public void Stop() {
            if (timerController!=null)
            {
                timerController.enabled=false;
            }
            // Refilling here makes the check below skip its refill when Stop is called from inside
            // an Elapsed handler.
            timeCountdown=timeInterval;
        }
        
        public void Dispose(){
            if (timerController!=null)
            {
                timerController.enabled=false;
                timerController.timer=null;
            }
            
            GameObject.Destroy(timerController);
            timerController=null;
            Elapsed=null;
        }
    }
}
