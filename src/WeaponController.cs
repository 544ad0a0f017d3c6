/*
 * Base weapon that sits under a player object. At start it takes the controller from its parent's
 * PlayerObject. Each frame on the server it counts m_cooldown down and calls OnFireOnce while the
 * fire axis is above zero. Subclasses override OnFireOnce and set the cooldown with
 * setCooldownByRof; the base itself does not block firing during cooldown.
 */
using UnityEngine;
using Enforcer;
using BraroTor;
using BraroTor.Networking;

public class WeaponController : GameObjectController {
  public delegate void FireWeaponOnceAction(WeaponController from);

  public AxisCode FireInput;

  private BraroTor.IPlayerController m_playerController;
  private PlayerObject m_playerObject;
  public NetworkEntity Entity {
    get {
      return m_playerObject.Entity;
    }
  }
  public BraroTor.IPlayerController Controller {
    get {
      return m_playerController;
    }
    set {
      m_playerController = value;
    }
  }

  protected float m_cooldown;

  // Use this for initialization
  protected override void Start () {
    base.Start();

    // Looks on the parent, so this component must sit on a child of the player object.
    m_playerObject = gameObject.transform.parent.GetComponent<PlayerObject>();
    if (m_playerObject != null) {
      m_playerController = m_playerObject.PlayerController;
    } else {
      Debug.Log("Valid playerobject not found!");
    }
  }

  public virtual void OnFireOnce() {
  }

  protected override void Update() {
    base.Update();
    if (NetworkObject.IsServer) {
      if (m_cooldown > 0) {
        m_cooldown -= Time.deltaTime;
      }      

      if (Controller.GetAxis(FireInput) > 0f) {
        OnFireOnce();        
      }
    }
  }

  protected void setCooldownByRof(float rateOfFire) {
    // Cooldown is the seconds between shots; e.g. 4 shots per second gives 0.25.
    m_cooldown = 1f / rateOfFire;
  }

}
