using UnityEngine;

/// <summary>
/// Fires a missile from its own position, heading its ship's way with the ship's velocity, once
/// per cooldown while its fire input is held.
/// </summary>
public class MissileLauncher : WeaponController {
    public GameObject MissilePrefab;
    public float RateOfFire = 2f;
    public float MuzzleVelocity = 20f;

    public override void OnFireOnce() {
        if (m_cooldown <= 0) {
            Transform ship = transform.parent;
            // A missile flies along its right; the ship flies along its up, 90 degrees on.
            MissileObject missile = MissileObject.SpawnMissile(MissilePrefab, transform.position,
                ship.eulerAngles.z + 90f, MuzzleVelocity, ship.GetComponent<Rigidbody2D>().velocity);
            missile.NetworkProjectile.OwnerId = Entity.ObjectId;
            missile.GetComponent<DamageSender>().Damage.SenderId = Entity.ObjectId;
            setCooldownByRof(RateOfFire);
        }
    }
}
