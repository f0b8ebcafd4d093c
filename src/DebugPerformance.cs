/*
 * Steps through a fixed list of scene-wide performance experiments on a touch gesture. OnEnable
 * starts a once-per-second poll and builds the ordered step list. Each poll that sees more than
 * three touches runs the current step, logs its method name and advances a wrapping index. The
 * steps swap shaders, replace detailed meshes with a cube mesh, and merge building meshes into one
 * renderer on the parent. Others toggle colliders, wall objects, mesh animators and path
 * followers. The mesh steps search from this object's parent, while the toggles find every object
 * of a type through Resources.FindObjectsOfTypeAll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Buildings;

public class DebugPerformance : MonoBehaviour
{		
	void OnEnable() {
		
		// Polls once a second after a one-second delay rather than every frame, so a held
		// four-finger touch advances at most one step per second.
		InvokeRepeating("PollPerformanceTest", 1.0f, 1.0f);
		
		// Each Disable step sits directly before its Enable step, so the toggles switch off and
		// then back on as the index moves forward. The list is rebuilt on every enable, but the
		// index keeps its value.
		_performanceSteps = new List<Action>{
			ReplaceShaders,
			MakeAnimatedThingsIntoCubes,
			CombineWalls,
			MakeBuildingsSimpler,
			CombineMeshes,
			DisableColliders,
			EnableColliders,
			DisableWalls,
			EnableWalls,
			DisableMeshAnimators,
			EnableMeshAnimators,
			DisablePathFollowers,
			EnablePathFollowers,
		};	
	}
	
	void OnDisable() {
		// Cancels the repeating poll, since Invoke calls keep running while the component is
		// merely disabled.
		CancelInvoke();
	}
	
	List<Action> _performanceSteps;
	/// <summary>
	/// Index of the next step to run; NextPerformanceStep keeps it between 0 and Count-1 by
	/// wrapping.
	/// </summary>
	int _performanceStep;
	
	void PollPerformanceTest() {
		
		// Four or more simultaneous touches trigger one step.
		if (Input.touchCount > 3)
		{
			NextPerformanceStep();
		}
	}

	void NextPerformanceStep() {
		
		Action action = _performanceSteps[_performanceStep];
		
		// Method.Name is the delegate's target method, for example "CombineWalls", so the log
		// shows which step ran.
		Debug.Log("Performing Action: " + action.Method.Name);		
		
		action();
		
		_performanceStep++;
		// With 13 steps, index 12 runs EnablePathFollowers, and the next trigger runs
		// ReplaceShaders at index 0.
		if (_performanceStep >= _performanceSteps.Count) {
			_performanceStep = 0;
		}
	}

	
	/////////////////////////////////////////////////	
    void ReplaceShaders()
    {
        Transform root = transform.parent;
        Shader alternativeShader = Shader.Find("Unlit/Texture");

        // Includes inactive children, so hidden renderers are converted too.
        MeshRenderer[] meshRenderers = root.GetComponentsInChildren<MeshRenderer>(true);
        foreach (var r in meshRenderers)
        {
            if (r.sharedMaterial && r.sharedMaterial.shader != alternativeShader)
            {
                // Setting the shader on sharedMaterial changes the material asset itself, so every
                // renderer using that material changes as well.
                r.sharedMaterial.shader = alternativeShader;
            }

        }
    }

	/////////////////////////////////////////////////
	[ContextMenu("Make Guys Into Cubes")]
	void MakeAnimatedThingsIntoCubes() {

        Transform root = transform.parent;
		
		// The primitive is created only to take Unity's built-in cube mesh from it and is
		// destroyed at the end.
		GameObject cubePrim = GameObject.CreatePrimitive(PrimitiveType.Cube);
		
		Mesh cubeSharedMesh = cubePrim.GetComponent<MeshFilter>().sharedMesh;
		
		var meshAnimators = root.GetComponentsInChildren<MeshAnimator>(true);		
		foreach (var animator in meshAnimators) {
			
			animator.enabled = false;
			
			var filters = animator.GetComponentsInChildren<MeshFilter>(true);
			foreach (var filter in filters) {
				
				// skip cubes
				if (filter.sharedMesh.vertexCount > 50)
				{
					// Meshes above 50 vertices are replaced. The built-in cube has 24, so meshes
					// already swapped for the cube are left alone when the step runs again.
					filter.sharedMesh = cubeSharedMesh;
				}
			}
		}
		
		GameObject.Destroy(cubePrim);
	}
	
	/////////////////////////////////////////////////
	[ContextMenu("Make Buildings Into Cubes")]
	void MakeBuildingsSimpler() {
		
        Transform root = transform.parent;
		
		GameObject cubePrim = GameObject.CreatePrimitive(PrimitiveType.Cube);
		
		Mesh cubeSharedMesh = cubePrim.GetComponent<MeshFilter>().sharedMesh;

		// Applies the same cube swap to building graphics, without disabling anything first.
		var buildings = root.GetComponentsInChildren<BuildingEntityGraphics>(true);		
		foreach (var building in buildings) {

			var filters = building.GetComponentsInChildren<MeshFilter>(true);
			foreach (var filter in filters) {
				
				// skip cubes
				if (filter.sharedMesh.vertexCount > 50) {
					filter.sharedMesh = cubeSharedMesh;
				}
			}
		}
				
		GameObject.Destroy(cubePrim);
	}

	/////////////////////////////////////////////////	
	[ContextMenu("Combine Walls")]
	void CombineWalls() {
		
        Transform root = transform.parent;
		
		Material sharedMat = null;		
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		
		var buildings = root.GetComponentsInChildren<BuildingEntityGraphics>(true);		
		foreach (var building in buildings) {

			// Unlike the other mesh steps, this one gathers only active filters.
			var filters = building.GetComponentsInChildren<MeshFilter>(false);
			foreach (var filter in filters) {
				
				var renderer = filter.renderer;
				
				if(!renderer || !renderer.enabled || !renderer.gameObject.activeInHierarchy)
					continue;
				
				// The name check ignores case, so "OuterWall_2" becomes "outerwall_2" and matches.
				if(!filter.name.ToLower().Contains("wall")) 
					continue;
				
				// Each source renderer is hidden so the walls are drawn only by the combined mesh.
				renderer.enabled = false;
				// The material of the last wall found is used for the whole combined mesh.
				sharedMat = renderer.sharedMaterial;
				
				// handle sub meshes
				for (var i = 0; i < filter.sharedMesh.subMeshCount; i++)
				{
					var ci = new CombineInstance();
					ci.mesh = filter.sharedMesh;
					ci.subMeshIndex = i;
					ci.transform = filter.transform.localToWorldMatrix;
					combineInstances.Add(ci);
				}
			}
		}
		
		var combinedMesh = new Mesh();
		// mergeSubMeshes true folds every instance into one submesh drawn with a single material,
		// and useMatrices true bakes in each world matrix.
		combinedMesh.CombineMeshes(combineInstances.ToArray(), true, true);

		// An existing MeshFilter on the parent is reused, so running the step again replaces its
		// mesh.
		var combo = NGUITools.AddMissingComponent<MeshFilter>(root.gameObject);
		combo.sharedMesh = combinedMesh;

		var comboRenderer = NGUITools.AddMissingComponent<MeshRenderer>(root.gameObject);
		comboRenderer.sharedMaterial = sharedMat;
	}
	
	/////////////////////////////////////////////////	
	[ContextMenu("Combine Meshes")]
	void CombineMeshes() {
		
        Transform root = transform.parent;
					
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		
		var buildings = root.GetComponentsInChildren<BuildingEntityGraphics>(true);		
		foreach (var building in buildings) {

			// Includes inactive filters and merges every filter regardless of name, hiding each
			// source renderer afterwards.
			var filters = building.GetComponentsInChildren<MeshFilter>(true);
			foreach (var filter in filters) {

				// handle sub meshes
				for (var i = 0; i < filter.sharedMesh.subMeshCount; i++)
				{
					var ci = new CombineInstance();
					ci.mesh = filter.sharedMesh;
					ci.subMeshIndex = i;
					ci.transform = filter.transform.localToWorldMatrix;
					combineInstances.Add(ci);
				}

				var filterRenderer = filter.renderer;
				
				if(filterRenderer)
					filterRenderer.enabled = false;
			}
		}

		var combinedMesh = new Mesh();
		combinedMesh.CombineMeshes(combineInstances.ToArray(), true, true);
		
		var combo = NGUITools.AddMissingComponent<MeshFilter>(root.gameObject);
		combo.sharedMesh = combinedMesh;
		
		var comboRenderer = NGUITools.AddMissingComponent<MeshRenderer>(root.gameObject);
		// The merged mesh gets a new unlit material with no texture assigned.
		var mat = new Material(Shader.Find("Unlit/Texture"));
		comboRenderer.sharedMaterial = mat;
	}	
	
    /////////////////////////////////////////////////////////////////

	static void SetQualityLow() {
		// Index 0 is the first entry in the project's quality list. The true argument also applies
		// expensive changes such as anti-aliasing at once.
		QualitySettings.SetQualityLevel(0, true);
		Input.ResetInputAxes();
	}

	static void SetQualityMedium() {
		QualitySettings.SetQualityLevel(1, true);
		Input.ResetInputAxes();
		
	}
	
	/////////////////////////////////////////////////////////////////
	static void DisableColliders() {		
		// FindObjectsOfTypeAll also returns inactive objects and loaded assets, so colliders on
		// disabled objects and prefabs are switched too.
		var colliders = Resources.FindObjectsOfTypeAll<Collider>();
		foreach (var collider in colliders) {
			collider.enabled = false;
		}		
	}

		
	static void EnableColliders() {
		var colliders = Resources.FindObjectsOfTypeAll<Collider>();
		foreach (var collider in colliders) {
			collider.enabled = true;
		}		
	}
	
	/////////////////////////////////////////////////////////////////
	static void DisableWalls() {		
		var WallEntityHelpers = Resources.FindObjectsOfTypeAll<WallEntityHelper>();
		foreach (var WallEntityHelper in WallEntityHelpers) {
            // The whole GameObject is deactivated. Because the search also finds inactive objects,
            // EnableWalls can locate these again and reactivate them.
            WallEntityHelper.gameObject.SetActive(false);
		}		
	}

		
	static void EnableWalls() {
		var WallEntityHelpers = Resources.FindObjectsOfTypeAll<WallEntityHelper>();
		foreach (var WallEntityHelper in WallEntityHelpers) {
            WallEntityHelper.gameObject.SetActive(true);
		}		
	}

	/////////////////////////////////////////////////////////////////
	static void DisableMeshAnimators() {		
		var controls = Resources.FindObjectsOfTypeAll<MeshAnimator>();
		foreach (var control in controls) {
			control.enabled = false;
		}		
	}

		
	static void EnableMeshAnimators() {

		var controls = Resources.FindObjectsOfTypeAll<MeshAnimator>();
		foreach (var control in controls) {
			control.enabled = true;
		}		
	}
	/////////////////////////////////////////////////////////////////
	static void DisablePathFollowers() {		
		var pathFollowers = Resources.FindObjectsOfTypeAll<PathFollower>();
		foreach (var pathFollower in pathFollowers) {
			pathFollower.enabled = false;
		}		
	}

		
	static void EnablePathFollowers() {
		var pathFollowers = Resources.FindObjectsOfTypeAll<PathFollower>();
		foreach (var pathFollower in pathFollowers) {
			pathFollower.enabled = true;
		}		
	}			
}
