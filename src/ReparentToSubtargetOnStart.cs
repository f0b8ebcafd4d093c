/*
 * On Start, moves this object under a subtarget transform taken from the SubtargetLocator on its
 * direct parent. When ignoreTiltOrientation is set, it also keeps the object upright each frame by
 * zeroing pitch and roll.
 */
using UnityEngine;

public class ReparentToSubtargetOnStart : MonoBehaviourBase
{
	[SerializeField]
	private Subtarget subtarget;

	[SerializeField]
	private bool ignoreTiltOrientation;

	private void Start()
	{
		AttemptReparent();
	}

	private void AttemptReparent()
	{
		bool enabled = false;
		Transform parent = base.transform.parent;
		if (parent != null)
		{
			SubtargetLocator componentInParent = parent.GetComponent<SubtargetLocator>();
			if (componentInParent != null)
			{
				// worldPositionStays false keeps the local position and rotation, which now apply
				// relative to the subtarget.
				base.transform.SetParent(componentInParent.GetTransform(subtarget), false);
				enabled = ignoreTiltOrientation;
			}
			else
			{
				Debug.LogWarning("ReparentToSubtargetOnAwake did not find a SubtargetLocator on " + parent.name + ". This script should be used on the direct child of an object with a SubtargetLocator");
			}
		}
		else
		{
			Debug.LogWarning("ReparentToSubtargetOnAwake acquired a null parent.");
		}
		// The component stays enabled only after a successful reparent with ignoreTiltOrientation
		// set, so Update runs only in that case.
		base.enabled = enabled;
	}

	private void Update()
	{
		if (!ignoreTiltOrientation)
		{
			Debug.LogWarning("ReparentToSubtargetOnStart is updating but it should not be.");
			base.enabled = false;
			return;
		}
		Vector3 eulerAngles = base.transform.rotation.eulerAngles;
		base.transform.rotation = Quaternion.Euler(0f, eulerAngles.y, 0f);
	}
}
