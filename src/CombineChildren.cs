/*
 * At Start, merges every MeshFilter mesh found under this object into one new mesh on its own
 * MeshFilter, baking in each source's world matrix and deactivating each source object.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CombineChildren : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
	    int combinedCount = 0;
	    foreach (MeshFilter f in filters) {
	        if (f.sharedMesh != null) {
	            combinedCount++;
	        }
        }

		CombineInstance[] combine = new CombineInstance[combinedCount];
		int i = 0;
		foreach(MeshFilter f in filters)
		{
		    if (f.sharedMesh == null) {
		        continue;
		    }
			combine[i].mesh = f.sharedMesh;
			combine[i].transform = f.transform.localToWorldMatrix;
			f.gameObject.SetActive(false);
			i++;
		}
		
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		// The loop above may have deactivated this object too, since GetComponentsInChildren also
		// returns its own MeshFilter.
		transform.gameObject.SetActive(true);
	}
}
