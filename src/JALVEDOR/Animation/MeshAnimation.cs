/*
 * Turns the per-frame vertex arrays of a MeshAnimationData into one Unity Mesh per frame, each
 * using the group's UVs and triangles. It keeps the data's per-bone position and rotation tables
 * for pose lookups. Every lookup clamps the frame index into the stored range, so a frame past the
 * end repeats the last one.
 */
using System.Collections.Generic;
using JALVEDOR.Animation.Data;
using UnityEngine;

namespace JALVEDOR.Animation
{
	/// <summary>
	/// A playable baked animation: one mesh per frame plus the bone poses a MeshAnimator moves its
	/// attachment points to.
	/// </summary>
	public class MeshAnimation
	{
		private readonly Mesh[] frames;
		private readonly Dictionary<string, Vector3[]> bonePositions;
		private readonly Dictionary<string, Quaternion[]> boneRotations;

		public MeshAnimation(Vector2[] pUV, int[] pTriangles, MeshAnimationData pData)
		{
			this.Name = pData.Name;
			// The frame count comes from pData.FrameCount, so pData.Vertices needs at least that
			// many entries.
			this.frames = new Mesh[pData.FrameCount];
			for (int i = 0; i < this.frames.Length; i++)
			{
				Mesh mesh = new Mesh();
				mesh.name = pData.Name + "_" + i;
				// Vertices are set before triangles because Unity checks triangle indices against
				// the current vertex count.
				mesh.vertices = pData.Vertices[i];
				mesh.uv = pUV;
				mesh.triangles = pTriangles;
				// Bounds are recalculated for each frame because every frame has different vertex
				// positions.
				mesh.RecalculateBounds();
				this.frames[i] = mesh;
			}
			this.bonePositions = pData.BonePositions;
			this.boneRotations = pData.BoneRotations;
		}

		public string Name { get; private set; }

		public int FrameCount { get { return this.frames.Length; } }

		public Mesh GetFrame(int pFrame)
		{
			// With 10 frames, -1 gives frame 0 and 12 gives frame 9.
			return this.frames[Mathf.Clamp(pFrame, 0, this.frames.Length - 1)];
		}

		public Vector3 GetBonePosition(int pFrame, string pBoneName)
		{
			Vector3[] positions;
			// A bone missing from the table, or one with no stored frames, gives Vector3.zero
			// instead of throwing.
			if (!this.bonePositions.TryGetValue(pBoneName, out positions) || positions.Length == 0)
			{
				return Vector3.zero;
			}
			return positions[Mathf.Clamp(pFrame, 0, positions.Length - 1)];
		}

		public Quaternion GetBoneRotation(int pFrame, string pBoneName)
		{
			Quaternion[] rotations;
			if (!this.boneRotations.TryGetValue(pBoneName, out rotations) || rotations.Length == 0)
			{
				return Quaternion.identity;
			}
			return rotations[Mathf.Clamp(pFrame, 0, rotations.Length - 1)];
		}
	}
}
