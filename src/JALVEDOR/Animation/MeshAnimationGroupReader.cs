/*
 * Deserializes a mesh animation group from a TextAsset's bytes; any exception, including one from
 * a null asset, yields null instead, so callers must check the result.
 */
using JALVEDOR.Animation.Model;
using JALVEDOR.Animation.Serializer;
using UnityEngine;

namespace JALVEDOR.Animation
{    
    public static class MeshAnimationGroupReader
    {
        public static MeshAnimationGroupSerializable ReadMeshAnimationGroupTextAsset(TextAsset pData)
        {
           
            try
            {
                return MeshAnimationProtobufHelper.DeserializeProtoObject<MeshAnimationGroupSerializable>(pData.bytes);
            }
            catch
            {
                return null;
            }           
        }
    }
}
