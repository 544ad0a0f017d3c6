/*
 * Server-side flight control for a ship. Each frame it reads the vertical and horizontal axes from
 * the controller and applies thrust along local up plus torque. It then writes position and
 * rotation back to the network entity.
 */
using UnityEngine;
using BraroTor.Networking;
using BraroTor;
using Enforcer;

[RequireComponent(typeof(Rigidbody2D))]
public class SpaceFighterControls : GameEntityController {

  public float Acceleration = 10f;
  public float Deceleration = 5f;
  public float Rotation = 10f;

  private Rigidbody2D m_rigidbody;

	// Use this for initialization
  protected override void Start () {
    base.Start();
    m_rigidbody = GetComponent<Rigidbody2D>();
	}

	// Update is called once per frame
  protected override void Update () {
    base.Update();

    if (Controller != null && NetworkObject.IsServer) {
      float forward = Controller.GetAxis(AxisCode.Vertical0);
      // Backward input scales by Deceleration and forward input by Acceleration; with the
      // defaults, -1 gives -5 and 1 gives 10.
      if (forward < 0) {
        forward *= Deceleration;
      } else {
        forward *= Acceleration;
      }
      float rotate = Controller.GetAxis(AxisCode.Horizontal0) * Rotation;

      m_rigidbody.AddRelativeForce(Vector2.up * forward * Time.deltaTime);
      // Torque is negated, so positive horizontal input turns the ship clockwise.
      m_rigidbody.AddTorque(-rotate * Time.deltaTime);

      Entity.Position = gameObject.transform.position;
      Entity.Rotation = gameObject.transform.eulerAngles.z;
    }
  }

  protected override void FixedUpdate() {
    base.FixedUpdate();

  }
}
