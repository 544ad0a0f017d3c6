/*
 * Ties a game object to its PlayerObject component and that component's player controller, both
 * cached at Start. Each physics step it copies the Rigidbody2D velocity into the shared
 * NetworkEntity.
 */
using UnityEngine;
using BraroTor.Networking;

public class GameEntityController : GameObjectController {

  private BraroTor.IPlayerController m_playerController;
  private PlayerObject m_playerObject;
  public NetworkEntity Entity {
    get {
      return m_playerObject.Entity;
    }
  }
  /// <summary>
  /// Can be replaced after Start; subclasses read it for axis input.
  /// </summary>
  public BraroTor.IPlayerController Controller {
    get {
      return m_playerController;
    }
    set {
      m_playerController = value;
    }
  }

  // Use this for initialization
  protected override void Start () {
    base.Start();
    m_playerObject = gameObject.GetComponent<PlayerObject>();
    m_playerController = m_playerObject.PlayerController;
  }

  protected override void FixedUpdate() {
    base.FixedUpdate();
    // Runs every physics step, so the entity's velocity tracks the body. Entity reads the
    // PlayerObject cached in Start, so Start must have run first.
    Entity.Velocity = gameObject.GetComponent<Rigidbody2D>().velocity;
  }

  protected override void Update () {
    base.Update();
  }
}
