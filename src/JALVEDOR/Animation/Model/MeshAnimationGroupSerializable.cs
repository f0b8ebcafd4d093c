using System.Collections.Generic;
using ProtoBuf;

namespace JALVEDOR.Animation.Model
{
	/// <summary>
	/// Stored form (protobuf) of a group of baked mesh animations sharing one topology: the
	/// triangles and UVs once, then per animation the vertex positions of every frame and the pose
	/// of every named bone.
	/// </summary>
	[ProtoContract]
	public class MeshAnimationGroupSerializable
	{
		[ProtoMember(1)]
		public string modelName { get; set; }

		[ProtoMember(2)]
		public float fps { get; set; }

		/// <summary>
		/// Bone names; each frame lists its bone poses in this order.
		/// </summary>
		[ProtoMember(3)]
		public List<string> boneNames { get; set; } = new List<string>();

		/// <summary>
		/// u, v per vertex.
		/// </summary>
		[ProtoMember(4, IsPacked = true)]
		public List<float> uv { get; set; } = new List<float>();

		[ProtoMember(5, IsPacked = true)]
		public List<int> triangles { get; set; } = new List<int>();

		[ProtoMember(6)]
		public List<MeshAnimationSerializable> animations { get; set; } = new List<MeshAnimationSerializable>();
	}

	/// <summary>
	/// One named animation of a group.
	/// </summary>
	[ProtoContract]
	public class MeshAnimationSerializable
	{
		[ProtoMember(1)]
		public string name { get; set; }

		[ProtoMember(2)]
		public List<MeshAnimationFrameSerializable> frames { get; set; } = new List<MeshAnimationFrameSerializable>();
	}

	/// <summary>
	/// One frame: x, y, z per vertex; x, y, z per bone position; x, y, z, w per bone rotation.
	/// </summary>
	[ProtoContract]
	public class MeshAnimationFrameSerializable
	{
		[ProtoMember(1, IsPacked = true)]
		public List<float> vertices { get; set; } = new List<float>();

		[ProtoMember(2, IsPacked = true)]
		public List<float> bonePositions { get; set; } = new List<float>();

		[ProtoMember(3, IsPacked = true)]
		public List<float> boneRotations { get; set; } = new List<float>();
	}
}
