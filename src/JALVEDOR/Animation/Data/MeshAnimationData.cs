using System.Collections.Generic;
using JALVEDOR.Animation.Model;
using UnityEngine;

namespace JALVEDOR.Animation.Data
{
	/// <summary>
	/// One baked animation unpacked from its stored form: the vertices of every frame and the pose
	/// of every bone per frame.
	/// </summary>
	public class MeshAnimationData
	{
		public MeshAnimationData(MeshAnimationSerializable pSource, string[] pBoneNames)
		{
			this.Name = pSource.name;
			int frameCount = pSource.frames.Count;
			this.Vertices = new Vector3[frameCount][];
			this.BonePositions = new Dictionary<string, Vector3[]>();
			this.BoneRotations = new Dictionary<string, Quaternion[]>();
			foreach (string bone in pBoneNames)
			{
				this.BonePositions[bone] = new Vector3[frameCount];
				this.BoneRotations[bone] = new Quaternion[frameCount];
			}

			for (int frame = 0; frame < frameCount; frame++)
			{
				MeshAnimationFrameSerializable source = pSource.frames[frame];
				Vector3[] vertices = new Vector3[source.vertices.Count / 3];
				for (int i = 0; i < vertices.Length; i++)
				{
					vertices[i] = new Vector3(source.vertices[i * 3], source.vertices[i * 3 + 1], source.vertices[i * 3 + 2]);
				}
				this.Vertices[frame] = vertices;

				for (int b = 0; b < pBoneNames.Length; b++)
				{
					// A frame without bone poses leaves the bone at the origin, unrotated.
					this.BonePositions[pBoneNames[b]][frame] = source.bonePositions.Count >= (b + 1) * 3
						? new Vector3(source.bonePositions[b * 3], source.bonePositions[b * 3 + 1], source.bonePositions[b * 3 + 2])
						: Vector3.zero;
					this.BoneRotations[pBoneNames[b]][frame] = source.boneRotations.Count >= (b + 1) * 4
						? new Quaternion(source.boneRotations[b * 4], source.boneRotations[b * 4 + 1], source.boneRotations[b * 4 + 2], source.boneRotations[b * 4 + 3])
						: Quaternion.identity;
				}
			}
		}

		public string Name { get; private set; }

		public int FrameCount { get { return this.Vertices.Length; } }

		/// <summary>
		/// Vertex positions, by frame.
		/// </summary>
		public Vector3[][] Vertices { get; private set; }

		public Dictionary<string, Vector3[]> BonePositions { get; private set; }

		public Dictionary<string, Quaternion[]> BoneRotations { get; private set; }
	}
}
