/*
 * Converts mesh animation objects to and from protobuf bytes through one shared
 * MeshAnimationSerializer instance.
 */
using System.IO;
using JALVEDOR.Extensions;
using UnityEngine;
using JALVEDOR.Animation.Model;
using ProtoBuf;
using ProtoBuf.Meta;

namespace JALVEDOR.Animation.Serializer
{
    public class MeshAnimationProtobufHelper
    {
        static MeshAnimationSerializer serializer = new MeshAnimationSerializer();

        public static T DeserializeProtoObject<T>(byte[] bytes)
        {
            using (MemoryStream memoryStream = new MemoryStream(bytes))
            {
                // Null is passed as the existing value, so a new object of type T is built from
                // the stream.
                return (T)serializer.Deserialize(memoryStream,null,typeof(T));
            }
        }

        public static void SerializeObject<T>(string filePath, T serializedObject)
        {

            // FileMode.Create overwrites an existing file.
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                serializer.Serialize(stream, serializedObject);
            }
        }
    }
}
