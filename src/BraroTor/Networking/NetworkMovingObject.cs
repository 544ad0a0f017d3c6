/*
 * Adds motion fields to the object blob after the 6-byte header: Position x and y as floats at 6
 * and 10, Velocity at 14 and 18, and Rotation at 22, ending at byte 26 where NetworkEntity
 * continues. The type constructor runs NetworkObject's server path, allocating an id and
 * registering the object before the type byte is written. The blob constructor only wraps existing
 * bytes.
 */
using UnityEngine;

namespace BraroTor.Networking
{
    public class NetworkMovingObject : NetworkObject
    {
        public NetworkMovingObject(SyncThatIsType type)
        {
            ThatIsType = type;
        }

        public NetworkMovingObject(BinaryBlob blob) : base(blob)
        {
        }

        public NetworkMovingObject(int id) : base(id)
        {
        }

        protected override BinaryBlob createBlob(int id)
        {
            var blob = base.createBlob(id);
            blob.BlobWriter.Write((float)0); //6
            blob.BlobWriter.Write((float)0); //10
            blob.BlobWriter.Write((float)0); //14
            blob.BlobWriter.Write((float)0); //18
            blob.BlobWriter.Write((float)0); //22
            return blob;
        }
        
        public Vector2 Position
        {
            get
            {
                return new Vector2(m_blob.ReadFloat(6), m_blob.ReadFloat(10));
            }
            set
            {
                m_blob.WriteFloat(6, value.x);
                m_blob.WriteFloat(10, value.y);
            }
        }

        public Vector2 Velocity
        {
            get
            {
                return new Vector2(m_blob.ReadFloat(14), m_blob.ReadFloat(18));
            }
            set
            {
                m_blob.WriteFloat(14, value.x);
                m_blob.WriteFloat(18, value.y);
            }
        }

        public float Rotation
        {
            get
            {
                return m_blob.ReadFloat(22);
            }
            set
            {
                m_blob.WriteFloat(22, value);
            }
        }
    }
}
