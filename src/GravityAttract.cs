/*
 * Each physics step pulls rigidbodies on the masked layers within 1500 units toward this object.
 * The force comes from Gravity.Force, using the body's mass, Mass and a 1000000 multiplier.
 */
using UnityEngine;
using BraroTor.Networking;

public class GravityAttract : MonoBehaviour {
    public LayerMask mask;
    public double Mass = 100000;
    // Use this for initialization
    void Start() {

    }

    void FixedUpdate() {
        var cast = Physics2D.CircleCastAll(transform.position, 1500f, Vector2.zero,0, mask);
        foreach(var obj in cast) {
            // Hits whose GameObject hash equals this one's are skipped, so the object never
            // attracts itself.
            if(obj.collider.gameObject.GetHashCode() != gameObject.GetHashCode()) {
                var body = obj.collider.gameObject.GetComponent<Rigidbody2D>();
                if(body == null) {
                    body = obj.collider.GetComponentInParent<Rigidbody2D>();
                }
                Vector2 dist = obj.transform.position - transform.position;
                if(body != null) {
                    Vector2 force = (float)Gravity.Force(body.mass,Mass,dist.magnitude, 1000000) * dist.normalized;
                    Debug.Log(gameObject.GetHashCode() + " Gravity of "+force+" applied to " + obj.collider.gameObject.GetHashCode());
                    if(force.magnitude > 0) {
                        Debug.DrawLine(body.transform.position + (Vector3)body.centerOfMass, body.transform.position - (Vector3)force);
                        // dist points from this object to the body, so the negated force pulls the
                        // body inward.
                        body.AddForce(-force);
                    }               
                }
            }
        }
    }
}
