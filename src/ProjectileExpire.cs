/*
 * Lifetime watcher that, on expiry, destroys the projectile's network object rather than the
 * GameObject passed in.
 */
using UnityEngine;
using BraroTor.Networking;

public class ProjectileExpire : ILifetimeWatcher {
    private ProjectileObject m_projectile;

    public ProjectileExpire(ProjectileObject projectile) {
        m_projectile = projectile;
    }

    public void Expire(GameObject gObject) {
        NetworkObject.Destroy(m_projectile.NetworkProjectile);
    }
}
