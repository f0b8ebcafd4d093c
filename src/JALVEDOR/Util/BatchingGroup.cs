/*
 * Combines many MeshFilter meshes into one set of preallocated arrays: vertices and triangles,
 * plus optional UVs, UV2s, normals and tangents. Each added object gets a contiguous slice of the
 * vertex array and of the triangle index array, placed right after the previous object's slice,
 * and a dictionary maps each GameObject to its slice record. Positions are stored in world space
 * and can be rewritten later from the source transforms; hidden objects are shifted by a fixed
 * offset rather than removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.Util
{
	public class BatchingGroup
	{
		/// <summary>
		/// Vertices and Triangles are never tested: those two arrays are always allocated, and only
		/// UVs, UV2s, Normals and Tangents control the optional arrays.
		/// </summary>
		[Flags]
		public enum BatchFlags
		{
			Vertices 	= 1 << 0,
			Triangles 	= 1 << 1,
			UVs 		= 1 << 2,
			UV2s 		= 1 << 3,
			Normals		= 1 << 4,
			Tangents	= 1 << 5,
		}

		private struct BatchObject
		{
			public GameObject 	gameObject;
			public Transform	transform;
			public Vector3[]	vertices;
			
			/// <summary>
			/// Offset and length of this object's slice in Triangles, counted in indices, which
			/// means three per triangle.
			/// </summary>
			public int  	trianglesIndex;
			public int 		vertexIndex;
			public int 		vertexCount;
			public int 		triangleCount;
		}

		// Public properties
		public Vector3[]	Vertices 	{ get; private set; }
		public Vector3[]	Normals 	{ get; private set; }
		public Vector3[]	Tangents 	{ get; private set; }
		public Vector2[]    UV 			{ get; private set; }
		public Vector2[]	UV2 		{ get; private set; }
		public int[]		Triangles 	{ get; private set; }
		public int MaxVertices	{ get; private set; }
		public int MaxTiangles 	{ get; private set; }
		/// <summary>
		/// The end of the last object's slice, which is the number of vertices used so far; with no
		/// objects added, the index of -1 throws ArgumentOutOfRangeException.
		/// </summary>
		public int VertexCount
		{
			get
			{
				BatchObject lastObject = 
					this.objectsToBatch[this.objectsToBatch.Count - 1];
				return lastObject.vertexIndex + lastObject.vertexCount;
			}
		}
		public int TriangleCount
		{
			get
			{
				BatchObject lastObject = 
					this.objectsToBatch[this.objectsToBatch.Count - 1];
				int triangleOffset = lastObject.trianglesIndex + lastObject.triangleCount;
				// Converts the index count to triangles: for example, slices of 36 and 6 indices
				// end at offset 42, which gives 14 triangles.
				return (triangleOffset / 3);
			}
		}
		
		// Private variables
		private List<BatchObject> 			    objectsToBatch;
		private Dictionary<GameObject, int> 	gameObjectToIndex;
		private BatchFlags batchingFlags;

		// Static/constants
		private static Vector3 INVALID_VERTEX = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		/// <summary>
		/// Added to a vertex to hide it; the shift is relative, so hiding the same vertex twice
		/// moves it 600 units.
		/// </summary>
		private static Vector3 INVISIBLE_VERTEX = new Vector3(300f, 0f, 0f);

		public BatchingGroup(int pVertexCount, int pTriangleCount, BatchFlags pFlags)
		{
			objectsToBatch = new List<BatchObject>();
			gameObjectToIndex = new Dictionary<GameObject, int>();
			batchingFlags = pFlags;

			this.MaxTiangles = pTriangleCount;
			this.MaxVertices = pVertexCount;
			this.CreateArrays();
		}

		public void Dispose()
		{
			// Destroys the source GameObjects. Because BatchObject is a struct, the cleared record
			// is written back into the list before the list is emptied.
			for (int i = 0; i < objectsToBatch.Count; i++)
			{
				BatchObject batchObject = objectsToBatch[i];
				UnityEngine.Object.Destroy(batchObject.gameObject);
				batchObject.vertices = null;
				objectsToBatch[i] = batchObject;
			}
			
			objectsToBatch.Clear();
			gameObjectToIndex.Clear();
			
			this.Vertices = null;
			this.Normals = null;
			this.Tangents = null;
			this.UV = null;
			this.UV2 = null;
			this.Triangles = null;
		}

		private void CreateArrays () 
		{
			if ((this.batchingFlags & BatchFlags.UVs) > 0) 
			{
				this.UV = new Vector2[this.MaxVertices];
			}
			if ((this.batchingFlags & BatchFlags.UV2s) > 0) 
			{
				this.UV2 = new Vector2[this.MaxVertices];
			}
			if ((this.batchingFlags & BatchFlags.Normals) > 0) 
			{
				this.Normals = new Vector3[this.MaxVertices];
			}
			if ((this.batchingFlags & BatchFlags.Tangents) > 0) 
			{
				this.Tangents = new Vector3[this.MaxVertices];
			}
			
			this.Vertices = new Vector3[this.MaxVertices];
			this.Triangles = new int[this.MaxTiangles * 3];
			
			// Slots that no object uses stay at infinity.
			for (int v = 0; v < this.Vertices.Length; v++)
			{
				this.Vertices[v] = INVALID_VERTEX;
			}
			
			// You'll want to move the triangles far away too, lest 
			// the coalesced mesh try to render junk that lies between
			// your visible meshes. If you're lucky, you won't even see
			// the degenerate triangles. If you're not...
			for (int i = 0; i < this.Triangles.Length; i++) 
			{
				// Every unused index points at the last vertex, so each unused triangle has three
				// equal corners and covers no area; with MaxVertices 1000, all of them start as
				// 999.
				this.Triangles[i] = this.Vertices.Length - 1;
			}
		}
		
		public void AddObjects(IList<GameObject> pGameObjects)
		{
			foreach(GameObject gameObj in pGameObjects)
			{
				this.AddObject(gameObj);
			}
		}
		
		// Batch a new object into the batch
		public void AddObject(GameObject pGameObject)
		{
			BatchObject batchedObject = new BatchObject();
			batchedObject.gameObject = pGameObject;
			batchedObject.transform = pGameObject.transform;

			MeshFilter 	meshFilter 	= pGameObject.GetComponent<MeshFilter>();
			Mesh 		mesh 		= meshFilter.sharedMesh;
			batchedObject.vertices 	= mesh.vertices;
			batchedObject.vertexCount = batchedObject.vertices.Length;

			int lastTriangleIndex 	= 0;
			int lastVertexIndex 	= 0;
			
			// The new slice starts where the previous one ends, so slices stay packed in insertion
			// order. Callers must keep the totals within MaxVertices and MaxTiangles, because
			// writing past the arrays throws.
			if (objectsToBatch.Count > 0 ) 
			{
				lastTriangleIndex 	= objectsToBatch[objectsToBatch.Count - 1].trianglesIndex + 
										objectsToBatch[objectsToBatch.Count - 1].triangleCount;
				lastVertexIndex 	= objectsToBatch[objectsToBatch.Count - 1].vertexIndex + 
										objectsToBatch[objectsToBatch.Count - 1].vertexCount;
			}
			
			batchedObject.vertexIndex 	= lastVertexIndex;
			batchedObject.trianglesIndex 	= lastTriangleIndex;
			
			// Copies vertexCount elements, so a mesh with a non-empty uv array must have one entry
			// per vertex.
			if ((batchingFlags & BatchFlags.UVs) > 0 && mesh.uv.Length > 0) 
			{
				System.Array.Copy(mesh.uv, 0, UV, 
				                  batchedObject.vertexIndex, batchedObject.vertexCount);
			}
			if ((batchingFlags & BatchFlags.UV2s) > 0 && mesh.uv2.Length > 0) 
			{
				System.Array.Copy(mesh.uv2, 0, UV2, 
				                  batchedObject.vertexIndex, batchedObject.vertexCount);
			}
			if ((batchingFlags & BatchFlags.Normals) > 0 && mesh.normals.Length > 0) 
			{
				Vector3[] meshNormals = mesh.normals;
				// Normals are transformed by the inverse transpose of the local-to-world matrix so
				// they stay perpendicular under non-uniform scale, and they are renormalized
				// afterwards.
				Matrix4x4 normalMat = batchedObject.transform.localToWorldMatrix.inverse.transpose;
				for (int i = 0; i < batchedObject.vertexCount; i++)
				{
					Normals[i + batchedObject.vertexIndex] = normalMat.MultiplyVector(meshNormals[i]).normalized;
				}
			}
			if ((batchingFlags & BatchFlags.Tangents) > 0 && mesh.tangents.Length > 0) 
			{
				Vector4[] meshTangents = mesh.tangents;
				for (int i = 0; i < batchedObject.vertexCount; i++)
				{
					// Each Vector4 tangent is converted to Vector3, which drops w.
					Tangents[i + batchedObject.vertexIndex] = meshTangents[i];
				}
			}

			this.UpdateVertices(batchedObject);
			
			int[] meshTriangles = mesh.triangles;
			batchedObject.triangleCount = meshTriangles.Length;
			
			for (int i = 0; i < batchedObject.triangleCount; i++) 
			{
				// Mesh-local indices are shifted by the slice start: for example, index 2 of an
				// object whose vertices begin at 500 becomes 502.
				Triangles[i + batchedObject.trianglesIndex] = meshTriangles[i] + batchedObject.vertexIndex;
			}

			// Recorded before Add, so the stored value is the position the record takes in the
			// list.
			gameObjectToIndex[pGameObject] = objectsToBatch.Count;			
			objectsToBatch.Add(batchedObject);
		}

		private void HideVertex(ref Vector3 pVertex)
		{
			pVertex = pVertex + INVISIBLE_VERTEX;
		}

		/// <summary>
		/// BatchObject is a struct, so the record is a copy; only the shared Vertices array is
		/// modified.
		/// </summary>
		private void HideObject(BatchObject pBatchObject)
		{
			for (int i = 0; i < pBatchObject.vertexCount; i++)
			{
				this.HideVertex(ref this.Vertices[i + pBatchObject.vertexIndex]);
			}
		}

		public void HideObject(GameObject pGameObject)
		{
			int objectIndex = this.gameObjectToIndex[pGameObject];
			this.HideObject(this.objectsToBatch[objectIndex]);
		}

		/// <summary>
		/// Rewrites positions from the mesh copy taken in AddObject and the current transform,
		/// which also undoes any earlier hiding; objects that are inactive in the hierarchy are
		/// hidden again at once.
		/// </summary>
		private void UpdateVertices(BatchObject pBatchObject)
		{
			Matrix4x4 localToWorldMat = pBatchObject.transform.localToWorldMatrix;
			for(int i = 0; i < pBatchObject.vertexCount; i++)
			{
				Vertices[i + pBatchObject.vertexIndex] = localToWorldMat.MultiplyPoint3x4(pBatchObject.vertices[i]);

				if(!pBatchObject.gameObject.activeInHierarchy)
				{
					this.HideVertex(ref this.Vertices[i + pBatchObject.vertexIndex]);
				}
			}
		}

		public void UpdateObject(GameObject pGameObject)
		{
			// An unknown object is appended as a new slice instead of being updated.
			if(!this.gameObjectToIndex.ContainsKey(pGameObject))
			{
				this.AddObject(pGameObject);
				return;
			}

			int objectIndex = this.gameObjectToIndex[pGameObject];
			this.UpdateVertices(this.objectsToBatch[objectIndex]);
		}

		public void UpdateAllObjects()
		{
			for(int i = 0; i < this.objectsToBatch.Count; i++)
			{
				this.UpdateVertices(this.objectsToBatch[i]);
			}
		}

		public bool ContainsGameObject(GameObject pGameObject)
		{
			return this.gameObjectToIndex.ContainsKey(pGameObject);
		}
	}
}
