using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR;
using JALVEDOR.Util;

/// <summary>
/// Named events at points of the animations of the MeshAnimator beside it (for example the
/// moment an attack swing hits). Each update fires, in order, the events that the animation
/// passed since the previous update, to the callbacks registered for their names.
/// </summary>
[RequireComponent(typeof(MeshAnimator))]
public class MeshAnimatorEvent : MonoBehaviour, IUpdatableJalvedorBehaviour
{
	/// <summary>
	/// The events, set on the prefab.
	/// </summary>
	public AnimationEventDefinition[] events = new AnimationEventDefinition[0];

	private MeshAnimator meshAnimator;
	private Dictionary<string, Action<string, MeshAnimator>> callbacks = new Dictionary<string, Action<string, MeshAnimator>>();
	private JALVEDOR.Animation.MeshAnimation lastAnimation;
	private float lastNormalizedTime;

	private void Awake()
	{
		meshAnimator = GetComponent<MeshAnimator>();
	}

	public void RegisterEventCallback(string pEventName, Action<string, MeshAnimator> pCallback)
	{
		Action<string, MeshAnimator> existing;
		callbacks.TryGetValue(pEventName, out existing);
		callbacks[pEventName] = existing + pCallback;
	}

	public void UnregisterEventCallback(string pEventName, Action<string, MeshAnimator> pCallback)
	{
		Action<string, MeshAnimator> existing;
		if (callbacks.TryGetValue(pEventName, out existing))
		{
			callbacks[pEventName] = existing - pCallback;
		}
	}

	public bool IsEnabled
	{
		get { return gameObject.activeInHierarchy && this.enabled; }
	}

	public void UpdateMonoBehaviour(ITime pTime)
	{
		if (meshAnimator == null || !meshAnimator.IsPlaying || meshAnimator.CurrentAnimation == null)
		{
			lastAnimation = null;
			return;
		}

		JALVEDOR.Animation.MeshAnimation animation = meshAnimator.CurrentAnimation;
		float now = meshAnimator.NormalizedTime;
		// A new animation starts from just before 0, so an event at 0 fires too. A loop that
		// wrapped around fires the rest of the previous pass and then the start of the new one.
		float from = animation == lastAnimation ? lastNormalizedTime : -1f;
		if (animation == lastAnimation && now < lastNormalizedTime)
		{
			FireEvents(animation.Name, from, 1f);
			from = -1f;
		}
		FireEvents(animation.Name, from, now);

		lastAnimation = animation;
		lastNormalizedTime = now;
	}

	private void FireEvents(string pAnimationName, float pAfter, float pUpTo)
	{
		foreach (AnimationEventDefinition definition in events)
		{
			if (definition.AnimationName == pAnimationName && definition.NormalizedTime > pAfter && definition.NormalizedTime <= pUpTo)
			{
				Action<string, MeshAnimator> callback;
				if (callbacks.TryGetValue(definition.EventName, out callback) && callback != null)
				{
					callback(definition.EventName, meshAnimator);
				}
			}
		}
	}

	[Serializable]
	public class AnimationEventDefinition
	{
		public string AnimationName;
		public string EventName;
		/// <summary>
		/// Point in the animation, 0 (first frame) to 1 (end).
		/// </summary>
		public float NormalizedTime;
	}
}
