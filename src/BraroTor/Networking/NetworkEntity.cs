/*
 * Player-type moving object. After the 26-byte moving-object header, its blob adds a 32-bit Hull
 * at offset 26 and three colour bytes at 30 to 32, for 33 bytes in all.
 */
using UnityEngine;

namespace BraroTor.Networking
{
    public class NetworkEntity : NetworkMovingObject
    {
        /// <summary>
        /// The base constructor calls the overridden createBlob, so the colour bytes already exist
        /// when EntityColor is written, and ThatIsType is Player.
        /// </summary>
        public NetworkEntity() : base(SyncThatIsType.Player)
        {
            EntityColor = Color.green;
        }

        public NetworkEntity(int id) : base(id)
        {
        }

        protected override BinaryBlob createBlob(int id)
        {
            var blob = base.createBlob(id);
            blob.BlobWriter.Write(0); //26
            blob.BlobWriter.Write((byte)0); //30
            blob.BlobWriter.Write((byte)0); //31
            blob.BlobWriter.Write((byte)0); //32
            return blob;
        }

        //26
        public int Hull
        {
            get
            {
                return Blob.ReadInt(26);
            }
            set
            {
                Blob.WriteInt(26, value);
            }
        }

        //30-
        public Color32 EntityColor
        {
            get
            {
                return Blob.ReadColor(30);
            }
            set
            {
                Blob.WriteColor(30, value);
            }
        }

    }

}
