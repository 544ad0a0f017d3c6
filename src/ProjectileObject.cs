/*
 * Couples a projectile game object to its network projectile. On the server, SpawnProjectile
 * builds it with a missile or slug network projectile, and Start gives the physics body that
 * projectile's velocity. ServerUpdate then writes position, velocity and rotation back on each
 * update. On clients, the handlers subscribed by Init spawn an object from a prefab named after
 * the projectile type when it is discovered and destroy it when it is destroyed, while
 * ClientUpdate places the kinematic body from network state.
 */
using UnityEngine;
using Enforcer;
using BraroTor.Networking;

/// <summary>
/// A projectile in the world: the server moves it and writes it into its network object; clients
/// spawn it when discovered and follow it.
/// </summary>
public class ProjectileObject : NetworkGameObject {
    private static bool m_init = false;

    public static void Init() {
        if (!m_init) {
            m_init = true;
            NetworkObject.OnTypeDiscoveredEvent += OnNetworkProjectileDiscovered;
            NetworkObject.OnDestroyedEvent += OnNetworkProjectileDestroyed;
        }
    }

    public NetworkProjectile NetworkProjectile {
        get {
            return GetNetworkObject<NetworkProjectile>();
        }
        set {
            NObject = value;
        }
    }

    protected override void Start() {
        base.Start();
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null) {
            // Client bodies are kinematic so physics does not move them; ClientUpdate places them
            // from network state instead.
            if (!NetworkObject.IsServer) {
                rb.isKinematic = true;
            } else {
                // The body starts with the velocity its spawner gave the network projectile.
                rb.velocity = NetworkProjectile.Velocity;
            }
        }
    }

    public override void ServerUpdate() {
        base.ServerUpdate();
        NetworkProjectile.Position = transform.position;
        NetworkProjectile.Velocity = GetComponent<Rigidbody2D>().velocity;
        NetworkProjectile.Rotation = transform.eulerAngles.z;
    }

    public override void ClientUpdate() {
        base.ClientUpdate();
        if (NetworkProjectile != null) {
            // The position comes from GetInterpolatedPosition, given the current position and the
            // network velocity; only the z angle is taken from the network, and x and y stay as
            // they are.
            transform.position = GetInterpolatedPosition(transform.position, NetworkProjectile.Velocity);
            Vector3 euler = transform.eulerAngles;
            euler.z = NetworkProjectile.Rotation;
            transform.eulerAngles = euler;
        }
    }

    public static GameObject SpawnProjectile(ProjectileType type, GameObject prefab) {
        ProjectileObject projectile = SpawnObject<ProjectileObject>(prefab);
        if (type == ProjectileType.Missile) {
            // Every type other than Missile gets a slug projectile.
            projectile.NetworkProjectile = new MissileProjectile();
        } else {
            projectile.NetworkProjectile = new SlugProjectile();
        }
        // Only prefabs that carry LifeExistance get the expire watcher.
        LifeExistance life = projectile.GetComponent<LifeExistance>();
        if (life != null) {
            life.InstallLifeWatcher(new ProjectileExpire(projectile));
        }
        return projectile.gameObject;
    }

    public static void OnNetworkProjectileDiscovered(NetworkObject nObject, SyncThatIsType type) {
        // The SpawnedExist check keeps an id that is discovered again from spawning a second
        // object.
        if (type == SyncThatIsType.Projectile && !SpawnedExist<ProjectileObject>(nObject.ObjectId)) {
            NetworkProjectile nProjectile = new NetworkProjectile(nObject.ObjectId);
            // The type's string form is appended, so a type printing as Missile loads
            // Projectiles/Missile; the position is set from the network before the first update
            // runs.
            ProjectileObject projectile = SpawnObject<ProjectileObject>("Projectiles/" + nProjectile.ProjectileType);
            projectile.NetworkProjectile = nProjectile;
            projectile.transform.position = nProjectile.Position;
        }
    }

    public static void OnNetworkProjectileDestroyed(NetworkObject nObject) {
        if (nObject.ThatIsType == SyncThatIsType.Projectile) {
            ProjectileObject projectile = FindSpawnedObject<ProjectileObject>(nObject.ObjectId);
            if (projectile != null) {
                Destroy(projectile.gameObject);
                // Unity's Destroy is deferred until after the current update loop, so
                // onAfterDestroyed runs while the object still exists.
                projectile.onAfterDestroyed();
            }
        }
    }
}
