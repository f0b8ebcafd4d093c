/*
 * Unity component that sends one notification through NotificationCenter at the lifecycle moment
 * chosen in the inspector, with an argument picked by the Parameter setting. Awake, Start and the
 * frame-count moment send once and then disable the component; the visibility and enable events
 * send each time they occur.
 */
using UnityEngine;
using JALVEDOR.NC;

public class NotificationSender : MonoBehaviour 
{
	public string notificationToSend;

	public Parameter parameter;

	public int intParameter;

	public float floatParameter;

	public string stringParameter;

	public enum Moment
	{
		Awake,
		Start,
		UpdateCount,
		OnBecameVisible,
		OnBecameInvisible,
		OnEnable,
		OnDisable,
	}

	public enum Parameter
	{
		None,
		GameObject,
		NotificationSender,
		Camera,
		Transform,
		Renderer,
		SceneName,
		String,
		Integer,
		Float,
	}

	public Moment moment;
	
	public int frameCount;
	private int currentFrame;

	private void SendNotification()
	{
		// With no key set the component disables itself instead of sending.
		if (notificationToSend != null) 
		{
			switch (parameter) 
			{
				// The type argument decides which listeners receive the notification; only
				// listeners registered for that exact type are called.
				case Parameter.Camera:
					NotificationCenter.Instance.Notify<Camera>(notificationToSend, camera);
					break;
				case Parameter.GameObject:
					NotificationCenter.Instance.Notify<GameObject>(notificationToSend, this.gameObject);
					break;
				case Parameter.NotificationSender:
					NotificationCenter.Instance.Notify<NotificationSender>(notificationToSend, this);
					break;
				case Parameter.Transform:
					NotificationCenter.Instance.Notify<Transform>(notificationToSend, transform);
					break;
				case Parameter.Renderer:
					NotificationCenter.Instance.Notify<Renderer>(notificationToSend, renderer);
					break;
				case Parameter.SceneName:
				// SceneName shares the String case and sends stringParameter.
				case Parameter.String:
					NotificationCenter.Instance.Notify<string>(notificationToSend, stringParameter);
					break;
				case Parameter.Integer:
					NotificationCenter.Instance.Notify<int>(notificationToSend, intParameter);
					break;
				case Parameter.Float:
					NotificationCenter.Instance.Notify<float>(notificationToSend, floatParameter);
					break;
				// None, and any other value, sends with no argument.
				default:
					NotificationCenter.Instance.Notify(notificationToSend);
					break;
			} 
		}
		else 
		{
			enabled = false;
		}
	}
	
	void Awake()
	{
		currentFrame = 0;

		if (moment == Moment.Awake)
		{
			SendNotification();
			enabled = false;
		}
	}
	
	void Start()
	{
		if (moment == Moment.Start)
		{
			SendNotification();
			enabled = false;
		}
	}
	
	void Update()
	{
		if (moment == Moment.UpdateCount)
		{
			// Counts Update calls; with frameCount 3 the notification goes out on the third
			// Update, and a frameCount of 0 or less is never reached.
			currentFrame++;
			if (currentFrame == frameCount)
			{
				SendNotification();
				enabled = false;
			}
		}
	}
	
	void OnBecameVisible()
	{
		if (moment == Moment.OnBecameVisible)
		{
			SendNotification();
		}
	}
	
	void OnBecameInvisible()
	{
		if (moment == Moment.OnBecameInvisible)
		{
			SendNotification();
		}
	}
	
	void OnEnable()
	{
		if (moment == Moment.OnEnable)
		{
			SendNotification();
		}
	}
	
	void OnDisable()
	{
		if (moment == Moment.OnDisable)
		{
			SendNotification();
		}
	}
}
