/*
 * Defines two [Serializable] holders for replay data. SerializableVector3 stores a Vector3 as
 * three plain floats and converts back with ToVector3, and FramedObject ties any payload to the
 * frame it belongs to.
 */
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
    [Serializable]
    public struct SerializableVector3
    {
        public float x, y, z;

        public SerializableVector3(Vector3 pVector)
        {
            this.x = pVector.x;
            this.y = pVector.y;
            this.z = pVector.z;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SerializableVector3))
            {
                return false;
            }
            return this.Equals((SerializableVector3)obj);
        }

        /// <summary>
        /// Components are compared with exact float equality, so values that differ only by
        /// rounding are unequal.
        /// </summary>
        public bool Equals(SerializableVector3 pOther)
        {
            return pOther.x == this.x && pOther.y == this.y && pOther.z == this.z;
        }

        public override string ToString()
        {
            return string.Format("[x={0},y={1},z={2}]", this.x, this.y, this.z);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() << 2 + y.GetHashCode() << 1 + z.GetHashCode();
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Frame and Data are set only in the constructor. Equality needs the same frame and
    /// Data.Equals to agree, and the hash XORs the frame with the payload's hash, so equal objects
    /// hash alike when their payloads do.
    /// </summary>
    [Serializable]
    public class FramedObject
    {
        public FramedObject(int pFrame, object pData)
        {
            this.Frame = pFrame;
            this.Data = pData;
        }

        public int Frame { get; private set;}
        public object Data { get; private set; }

        public override bool Equals(object obj)
        {
            if (!(obj is FramedObject))
            {
                return false;
            }
            return this.Equals((FramedObject)obj);
        }

        public bool Equals(FramedObject pOther)
        {
            return pOther.Frame == Frame && pOther.Data.Equals(Data);
        }

        public override string ToString()
        {
            return string.Format("[frame={0},data={1}", Frame, Data);
        }

        public override int GetHashCode()
        {
            return Frame ^ Data.GetHashCode();
        }
    }
}
