/*
 * Turns a BatchingGroup into one combined GameObject and keeps its mesh in step with later
 * changes. Each render group holds two meshes. UpdateObject rewrites positions in the
 * BatchingGroup and marks the group dirty. The late-update handler, subscribed in the constructor,
 * then uploads those positions into the mesh that is not shown and swaps it into the MeshFilter.
 * Dispose removes the subscription and disposes each BatchingGroup, which destroys the source
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.Util
{
	public class BatchingManager
	{
		private class BatchingRenderGroup
		{
			public GameObject 	batchedObject;
			public BatchingGroup batchingGroup;
			public MeshFilter meshFilter;
			public Mesh meshA;
			public Mesh meshB;
			public bool meshSwitcher;
			public bool isDirty;
		}

		private List<BatchingRenderGroup> renderGroups;

		public BatchingManager()
		{
			this.renderGroups = new List<BatchingRenderGroup>();
			MonoBehaviourUtility.Instance.OnLateUpdateEvent += this.OnLateUpdate;
		}

		public void Dispose()
		{
			MonoBehaviourUtility.Instance.OnLateUpdateEvent -= this.OnLateUpdate;

			foreach(BatchingRenderGroup renderGroup in this.renderGroups)
			{
				renderGroup.batchingGroup.Dispose();
				renderGroup.meshA.Clear();
				renderGroup.meshB.Clear();
			}
			this.renderGroups.Clear();
		}

		
		/// <summary>
		/// The object sits at the origin with identity rotation and unit scale because
		/// BatchingGroup already stores vertices in world space; both meshes start with identical
		/// data.
		/// </summary>
		public GameObject BatchToOneObject(string pBatchedObjectName, 
		                                   BatchingGroup pBatchingGroup,
		                                   Material pBatchedMaterial = null,
		                                   bool pIsReceiveShadows = false)
		{	
			GameObject newBatchedObject = new GameObject(pBatchedObjectName);
			newBatchedObject.transform.position = Vector3.zero;
			newBatchedObject.transform.rotation = Quaternion.identity;
			newBatchedObject.transform.localScale = Vector3.one;
			
			Mesh newMeshA = new Mesh();
			newMeshA.vertices 	= pBatchingGroup.Vertices;
			newMeshA.uv 		= pBatchingGroup.UV;
			newMeshA.uv2 		= pBatchingGroup.UV2;
			newMeshA.triangles 	= pBatchingGroup.Triangles;
			newMeshA.normals 	= pBatchingGroup.Normals;
			newMeshA.RecalculateBounds();
			newMeshA.RecalculateNormals();
			
			Mesh newMeshB = new Mesh();
			newMeshB.vertices 	= pBatchingGroup.Vertices;
			newMeshB.uv 		= pBatchingGroup.UV;
			newMeshB.uv2 		= pBatchingGroup.UV2;
			newMeshB.triangles 	= pBatchingGroup.Triangles;
			newMeshB.normals 	= pBatchingGroup.Normals;
			newMeshB.RecalculateBounds();
			newMeshB.RecalculateNormals();
			
			MeshFilter mf 	= newBatchedObject.AddComponent<MeshFilter>();
			mf.sharedMesh 	= newMeshA;

			MeshRenderer mr 	= newBatchedObject.AddComponent<MeshRenderer>();
			mr.receiveShadows 	= pIsReceiveShadows;
			// The one flag drives both shadow casting and shadow receiving.
			mr.castShadows 		= pIsReceiveShadows;

			if(pBatchedMaterial != null)
			{
				mr.sharedMaterial = pBatchedMaterial;
			}

			BatchingRenderGroup newLocationRenderGroup = new BatchingRenderGroup ();
			newLocationRenderGroup.batchedObject 	= newBatchedObject;
			newLocationRenderGroup.batchingGroup 	= pBatchingGroup;
			newLocationRenderGroup.meshA 			= newMeshA;
			newLocationRenderGroup.meshB 			= newMeshB;
			newLocationRenderGroup.meshSwitcher 	= true;
			newLocationRenderGroup.meshFilter 		= mf;
			// Marked dirty so the first LateUpdate flips to meshB, uploads the current positions
			// and shows that mesh.
			newLocationRenderGroup.isDirty			= true;
			
			this.renderGroups.Add(newLocationRenderGroup);
			
			return newBatchedObject;
		}
		
		/// <summary>
		/// Only the first group holding the object is updated. An object in no group is ignored,
		/// since the containment check comes before BatchingGroup.UpdateObject could add it.
		/// </summary>
		public void UpdateObject(GameObject pObjectToUpdate)
		{
			foreach(BatchingRenderGroup renderGroup in this.renderGroups)
			{
				if(!renderGroup.batchingGroup.ContainsGameObject(pObjectToUpdate))
				{
					continue;
				}

				renderGroup.batchingGroup.UpdateObject(pObjectToUpdate);
				renderGroup.isDirty = true;
				break;
			}
		}
		
		private void UpdateRenderGroup(BatchingRenderGroup pRenderGroup)
		{
			Mesh meshUsed = null;
			// Flipping first means the mesh written is the one not currently assigned: true
			// selects meshA and false selects meshB.
			pRenderGroup.meshSwitcher = !pRenderGroup.meshSwitcher;
			
			if(pRenderGroup.meshSwitcher)
			{
				meshUsed = pRenderGroup.meshA;
			}
			else
			{
				meshUsed = pRenderGroup.meshB;
			}
			
			// Positions are uploaded, then bounds and normals are recalculated from them.
			meshUsed.vertices = pRenderGroup.batchingGroup.Vertices;
			meshUsed.RecalculateBounds();
			meshUsed.RecalculateNormals();
			pRenderGroup.meshFilter.sharedMesh = meshUsed; 
		}

		/// <summary>
		/// Called through MonoBehaviourUtility's late-update event; each dirty group is rebuilt
		/// once per frame, however many UpdateObject calls marked it.
		/// </summary>
		void OnLateUpdate()
		{
			for(int i = 0; i < this.renderGroups.Count; ++i)
			{
				var renderGroup = this.renderGroups[i];
				if(renderGroup.isDirty)
				{
					this.UpdateRenderGroup(renderGroup);
					renderGroup.isDirty = false;
				}
			}
		}
	}
}
