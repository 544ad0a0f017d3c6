/*
 * Lifetime watcher for a missile. On expiry it takes the damage from the missile's DamageSender,
 * credits it to the projectile's owner and deals it to everything within the radius. It then
 * destroys the network projectile.
 */
using UnityEngine;
using BraroTor.Networking;

public class MissileExpire : ILifetimeWatcher {
  private MissileObject m_missile;
  private float m_radius;

  public MissileExpire(MissileObject missile, float radius = 30f) {
    m_missile = missile;
    m_radius = radius;
  }

  public void Expire(GameObject gObject) {
    DamageInfo dInfo = m_missile.GetComponent<DamageSender>().Damage;
    dInfo.SenderId = m_missile.NetworkProjectile.OwnerId;

    DamageSender.SendRadiusDamage(m_missile.gameObject, dInfo, m_radius);
    NetworkObject.Destroy(m_missile.NetworkProjectile);
  }
}
