using System;
using System.IO;
using ProtoBuf.Meta;

namespace JALVEDOR.Animation.Model
{
	/// <summary>
	/// Protobuf serializer for the mesh animation model types.
	/// </summary>
	public class MeshAnimationSerializer
	{
		private readonly RuntimeTypeModel model;

		public MeshAnimationSerializer()
		{
			this.model = RuntimeTypeModel.Create();
			this.model.Add(typeof(MeshAnimationGroupSerializable), true);
			this.model.Add(typeof(MeshAnimationSerializable), true);
			this.model.Add(typeof(MeshAnimationFrameSerializable), true);
		}

		/// <summary>
		/// Reads a pType from pSource, merging into pValue when it is not null.
		/// </summary>
		public object Deserialize(Stream pSource, object pValue, Type pType)
		{
			return this.model.Deserialize(pSource, pValue, pType);
		}

		public void Serialize(Stream pDestination, object pValue)
		{
			this.model.Serialize(pDestination, pValue);
		}
	}
}
