/*
 * Missile projectile. On the server it is pushed forward while fuel lasts. Its end goes through
 * LifeExistance, whose installed MissileExpire deals radius damage and destroys it. After
 * destruction an explosion of Magnitude is spawned at its position. SpawnMissile creates it, sets
 * the network projectile's position, rotation and initial velocity, and installs that watcher;
 * destruction by damage on the server takes the same expiry path.
 */
using UnityEngine;
using Enforcer;
using BraroTor.Networking;
using BraroTor;

public class MissileObject : ProjectileObject {

  public Vector2 velocity;
  public float FuelTime = 5;
  
  public float Acceleration = 10f;
  [Tooltip("Explosion damage radius in Unity units")]
  public float Radius = 5f;
  [Tooltip("Explosion magnitude; affects particle count and emitter size")]
  public float Magnitude = 1f;

  /// <summary>
  /// Reading this property consumes fuel: each read subtracts the frame's deltaTime. With FuelTime
  /// 5 and one read per frame, it returns true for about five seconds.
  /// </summary>
  public bool HasFuel { 
    get {
      FuelTime -= Time.deltaTime;
      if (FuelTime > 0)
        return true;
      return false;
    }
  }

	protected override void Start () {
    base.Start();

    if (NetworkProjectile != null && NetworkProjectile.OwnerObject != null) {
      // The trail takes the owner entity's colour when both the projectile and its owner are
      // present.
      SetTrailColor((Color)((NetworkEntity)NetworkProjectile.OwnerObject).EntityColor);
    } else {
      Debug.Log("No NetworkProjectile or its OwnerObject");
    }

    if (NetworkObject.IsServer) {
      // Only the server subscribes, so expiry caused by damage happens only there.
      GetComponent<Destructible>().OnDestroyedByDamageEvent += OnDestroyedByDamage;
    }
  }

  void OnDestroyedByDamage(Destructible sender) {
    Debug.Log("MissileDestroyedByDamage");    
    GetComponent<LifeExistance>().Expire();
  }

	public override void ServerUpdate () {
    Rigidbody2D body = gameObject.GetComponent<Rigidbody2D>();

    if (HasFuel) {
      // Force points along the missile's local right and is scaled by deltaTime.
      body.AddRelativeForce(Vector2.right * Acceleration * Time.deltaTime);
    }

    velocity = body.velocity;
    base.ServerUpdate();
  }

  public static MissileObject SpawnMissile(GameObject prefab, Vector2 position, float rotation, float muzzleVelocity, Vector2 parentVelocity) {
    GameObject sObject = ProjectileObject.SpawnProjectile(ProjectileType.Missile, prefab);
    MissileObject missile = sObject.GetComponent<MissileObject>();

    sObject.transform.position = position;

    Vector3 euler = sObject.transform.rotation.eulerAngles;
    euler.z = rotation;
    sObject.transform.eulerAngles = euler;

    // Initial velocity is the muzzle speed along the rotated right vector plus the launcher's
    // velocity. E.g. rotation 90 turns right to point up, so muzzleVelocity 20 with parent
    // velocity (3, 0) gives about (3, 20).
    Vector2 speed = (Vector2)sObject.transform.right * muzzleVelocity + parentVelocity;

    missile.NetworkProjectile.Position = position;
    missile.NetworkProjectile.Velocity = speed;

    missile.NetworkProjectile.Rotation = rotation;
    // The watcher is installed with this missile's Radius rather than MissileExpire's default of
    // 30.
    sObject.GetComponent<LifeExistance>().InstallLifeWatcher(new MissileExpire(missile, missile.Radius));

    return missile;
	}

  override protected void onAfterDestroyed() {
    base.onAfterDestroyed();
    SpecialEffects.CreateExplosion((Vector2)transform.position, Magnitude);
  }

  public void SetTrailColor(Color color) {
    ParticleSystem trail = gameObject.GetComponentInChildren<ParticleSystem>();
    if (trail != null) {
      trail.startColor = color;
    }
  }
}
