/*
 * Explosion object whose blob appends a float Duration at offset 6 and an int Magnitude at offset
 * 10 after the 6-byte header, 14 bytes in all. The parameterless constructor takes the server
 * path: it assigns a fresh id and registers the object before ThatIsType is set.
 */
namespace BraroTor.Networking
{
    public class NetworkExplosion : NetworkObject
    {
        public NetworkExplosion()
        {
            ThatIsType = SyncThatIsType.Explosion;
        }

        public NetworkExplosion(int id) : base(id)
        {
        }

        protected override BinaryBlob createBlob(int id)
        {
            var blob = base.createBlob(id);
            blob.BlobWriter.Write((float)0); //6
            blob.BlobWriter.Write(0); //10
            return blob;
        }

        public float Duration
        {
            get
            {
                return m_blob.ReadFloat(6);
            }
            set
            {
                m_blob.WriteFloat(6, value);
            }
        }

        public int Magnitude
        {
            get
            {
                return m_blob.ReadInt(10);
            }
            set
            {
                m_blob.WriteInt(10, value);
            }
        }
    }
}
