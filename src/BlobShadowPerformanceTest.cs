/*
 * Creates 512 empty objects, each with a soldier-type BlobShadow, then moves all of them every
 * frame around circles on the ground plane.
 */
using UnityEngine;

public class BlobShadowPerformanceTest : MonoBehaviour {
	private GameObject[] parents;
	// Use this for initialization
	static int testCount = 512;
	void Start () {
		parents = new GameObject[testCount];
		for(int i = 0; i < testCount; i++)
		{
			parents[i] = new GameObject("ShadowTestParent"+i);
			JALVEDOR.ZenriTia.Asset.BlobShadow blobShadow = parents[i].AddComponent<JALVEDOR.ZenriTia.Asset.BlobShadow>();
			blobShadow.Init(parents[i], JALVEDOR.ZenriTia.Asset.BlobShadow.ShadowType.SoldierShadow, (GameObject obj) => {});
		}
	}
	// Update is called once per frame
	void Update () {
		for(int i = 0; i < testCount; i++)
		{
			float ratio = ((float)i);
			// Radius cycles with i%30 from 0.5 up to 9.2 (29*0.3+0.5) in steps of 0.3.
			float dist = ((float)(i%30))*0.3f + 0.5f;
			// (i%2*2-1) is -1 for even and +1 for odd indices, so neighbours circle in opposite
			// directions; i/testCount*2π spreads the starting angles evenly.
			parents[i].transform.position = new Vector3(Mathf.Sin(Time.realtimeSinceStartup*0.7f*(i%2*2-1)+ratio/testCount*2.0f*3.1415927f)*dist, 0 , Mathf.Cos(Time.realtimeSinceStartup*0.7f*(i%2*2-1)+ratio/testCount*2.0f*3.1415927f)*dist);
		}
	}
}
