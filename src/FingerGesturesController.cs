/*
 * Polls a fixed list of gestures each frame, tracks which of them are active, and raises the
 * static GestureDetected and GestureReleased events as they start and stop. Detection runs before
 * processing, so a gesture is processed on the same frame it is first detected. While
 * IgnoreGestures is set, every gesture is cancelled and released on each frame.
 */
using UnityEngine;
using System.Collections.Generic;



public class FingerGesturesController : MonoBehaviour
{
	private static FingerGesturesController instance;

	public static FingerGesturesController Instance 
	{
		get 
		{
			// Creating the component with AddComponent runs Awake, which also assigns the instance
			// and registers the gestures.
			if (instance == null) 
			{
				GameObject obj = new GameObject("_fingerGesture");
				instance = obj.AddComponent<FingerGesturesController>();
				DontDestroyOnLoad(obj);

				obj.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;
			}
			return instance;
		}
	}

    private bool ignoreGestures;

    private float movementTreshold = 10f;
    private float tiltTreshold = 10f;

    public bool IgnoreGestures 
    {
        get { return ignoreGestures; }
        set {ignoreGestures = value; }
    }

    List<GenericGesture> gestures = new List<GenericGesture>();

    List<GenericGesture> activeGestures = new List<GenericGesture>();

    public delegate void GetureDelegate(GenericGesture gesture);

    public delegate void PressDelegate();

    public static GetureDelegate GestureDetected = delegate(GenericGesture gesture) { };

    public static GetureDelegate GestureReleased = delegate(GenericGesture gesture) { };

	void Awake () 
    {
		instance = this;
		gestures.Add(new SwipeGesture(movementTreshold, 0));
		gestures.Add(new TiltGesture(tiltTreshold, 1));
		gestures.Add(new PinchGesture(2));
	}

    public T GetGesture<T>() where T : GenericGesture
    {
        GenericGesture gesture = null;

        for (int i = 0; i < gestures.Count; i++)
        {
            // Only the exact runtime type matches, so a subclass of T is not found, and null is
            // returned when nothing matches.
            if (gestures[i].GetType() == typeof(T))
            {
                gesture = gestures[i];
                break;
            }

        }

        return gesture as T;
    }

    void OnDestroy()
    {
        // Clearing the reference lets the next Instance access build a new controller.
        instance = null;
    }

    public bool CurrentGestureStatus
    {
        get { return activeGestures.Count > 0; }
    }


	private void Update()
    {
		if (IgnoreGestures)
		{
			// all gestures are cancelled
			activeGestures.Clear();
			// Released fires for every registered gesture, active or not, on each frame the flag
			// stays set.
			foreach (GenericGesture gesture in gestures)
			{
				gesture.CancelGesture();
				//broadcast event
				GestureReleased(gesture);
			}
			return;
		}

        for (int i = 0; i < gestures.Count; i++)
        {
            GenericGesture gesture = gestures[i];
            if (!gesture.Enabled) continue;

			bool isActive = activeGestures.Contains(gesture);
            if (gesture.WasDetected())
            {
				if (!isActive)
				{
					activeGestures.Add(gesture);
					//broadcast event
					GestureDetected(gesture);
				}
            }
			else
			{
				// check if gesture was active
				if (isActive)
				{
					// The gesture leaves the list before the broadcast, so listeners no longer see
					// it counted by CurrentGestureStatus.
					activeGestures.Remove(gesture);
					gesture.CancelGesture();
					//broadcast event
					GestureReleased(gesture);
				}
			}
        }

        for (int i = 0; i < activeGestures.Count; i++)    
        {
			GenericGesture gesture = activeGestures[i];
			if (!gesture.ProcessGesture())
			{
				//broadcast event
				GestureReleased(gesture);

				// Here removal comes after the broadcast, so listeners still see this gesture
				// counted as active.
				activeGestures.RemoveAt(i);

				// since we are removing the item at index i, then we need to adjust the index
				i--;
			}
        }
    }

}
