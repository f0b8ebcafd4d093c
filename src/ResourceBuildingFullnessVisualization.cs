/*
 * Base for components that display a resource building's fullness fraction.
 */
using UnityEngine;

public abstract class ResourceBuildingFullnessVisualization : MonoBehaviour
{
	public abstract void NotifyFullnessChanged(float pFullnessFraction);
}
