/*
 * Sets the linear drag of any rigidbody inside this object's trigger circle, rising from
 * OutAtmosphereDrag at the rim to OutAtmosphereDrag plus InAtmosphereDrag at minRadius or closer.
 * When the body leaves the trigger, its drag goes back to OutAtmosphereDrag.
 */
using UnityEngine;
using System.Linq;

public class AtmosphereDrag : MonoBehaviour {
    public float OutAtmosphereDrag;
    public float InAtmosphereDrag = 0.5f;
    public float minRadius;
    private float m_maxRadius = 1;
    // Use this for initialization
    void Start() {
        m_maxRadius = GetComponent<CircleCollider2D>().radius * gameObject.transform.localScale.x;
    }

    // Update is called once per frame
    void Update() {

    }

    void OnTriggerStay2D(Collider2D other) {
        var rb = getRigidBody(other);
        if(rb != null) {
            rb.drag = GetDrag(other.transform.position);
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        var rb = getRigidBody(other);
        if(rb != null) {
            rb.drag = OutAtmosphereDrag;
        }
    }

    private Rigidbody2D getRigidBody(Collider2D coll) {
        var c = coll.GetComponentInParent<Rigidbody2D>();
        if(c == null) {
            c = coll.GetComponentInChildren<Rigidbody2D>();
            if(c == null) {
                Debug.Log("No Rigidbody on found on object");
                return null;
            }
        }
        return c;
    }

    private float GetDrag(Vector3 targetposition) {
        float distance = Mathf.Max((targetposition - gameObject.transform.position).magnitude,minRadius);
        // With minRadius 2, a scaled radius of 10, InAtmosphereDrag 0.5 and OutAtmosphereDrag 0.1,
        // a body 6 units away gets (1 - 4/8) * 0.5 + 0.1 = 0.35.
        return ((1-((distance - minRadius)/ (m_maxRadius - minRadius)))* InAtmosphereDrag) + OutAtmosphereDrag;
    }
}
