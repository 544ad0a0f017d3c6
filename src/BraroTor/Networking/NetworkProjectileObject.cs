/*
 * Network projectiles whose blob carries an owner id and a projectile type after the moving-object
 * fields. The Slug and Missile subclasses only fix the type when created locally; their id
 * constructors pass straight through.
 */
using System;


namespace BraroTor.Networking
{
    public class SlugProjectile : NetworkProjectile
    {
        public SlugProjectile() :
            base(ProjectileType.Slug)
        { }
        public SlugProjectile(int id) :
            base(id)
        { }
    }

    public class MissileProjectile : NetworkProjectile
    {
        public MissileProjectile() :
            base(ProjectileType.Missile)
        { }
        public MissileProjectile(int id) :
            base(id)
        { }
    }
    public class NetworkProjectile : NetworkMovingObject
    {

        public NetworkProjectile(ProjectileType pType) :
            base(SyncThatIsType.Projectile)
        {
            // Runs after the base constructor, so it overwrites any type byte already at offset
            // 32.
            ProjectileType = pType;
        }

        public NetworkProjectile(int id) :
            base(id)
        {
        }

        public NetworkProjectile(BinaryBlob blob) :
            base(blob)
        { }

        /// <summary>
        /// Appends a 4-byte owner id of 0 and then a 1-byte type; OwnerId and ProjectileType read
        /// these slots at offsets 28 and 32.
        /// </summary>
        protected override BinaryBlob createBlob(int id)
        {
            BinaryBlob blob = base.createBlob(id);

            // OwnerId
            blob.BlobWriter.Write(0);

            // ProjectileType;
            blob.BlobWriter.Write((Byte)(ProjectileType.Slug));

            return blob;
        }

        public NetworkObject OwnerObject
        {
            get { return NetworkObject.GetNetworkObject(OwnerId); }
        }
        public Int32 OwnerId
        {
            get { return m_blob.ReadInt(28); }
            set { m_blob.WriteInt(28, value); }
        }

        public ProjectileType ProjectileType
        {
            get { return (ProjectileType)m_blob.ReadByte(32); }
            set { m_blob.WriteByte(32, (Byte)value); }
        }
    }
}
