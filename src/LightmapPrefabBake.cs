using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps mesh references in serialized data so they stay with the prefab.
/// </summary>
public class LightmapPrefabBake : MonoBehaviour
{
#pragma warning disable 0219, 0414
	[SerializeField]
    private List<UnityEngine.Object> _originalMeshReferences;
	
	/// <summary>
	/// An index of 255 or anything below 0 means no lightmap is assigned.
	/// </summary>
	private static bool HasLightmap(Renderer renderer)
    {
        //is a light map assigned, and is lightmapping enabled for this object
        return renderer.lightmapIndex < 255 && renderer.lightmapIndex >= 0;
    }
}
