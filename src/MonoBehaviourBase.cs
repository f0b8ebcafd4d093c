/*
 * Caches the Transform on Awake and builds a log prefix from the object's name.
 */
using UnityEngine;

public class MonoBehaviourBase : MonoBehaviour
{
	protected string LogIdentifierPrefix;
	protected Transform transform;
	
	protected virtual void Awake()
	{
		transform = base.transform;
		LogIdentifierPrefix 
			= "(GameObject: " + transform.name + ") ";
	}
}
