/*
 * When a collider tagged Player enters this trigger, the attached PointEffector2D is registered
 * with the GravityRegistry on that collider's parent. On exit it is unregistered, but only when
 * NeverUnregister is false, and it defaults to true.
 */
using UnityEngine;

[RequireComponent(typeof(PointEffector2D))]
class GravityRegistryTrigger : MonoBehaviour {
    public bool NeverUnregister = true;

    #region Init
    PointEffector2D m_effector;
    
    // Use this for initialization
    void Start() {
        m_effector = gameObject.GetComponent<PointEffector2D>();
    }

    #endregion
    #region OnTrigger Methods
    private void OnTriggerEnter2D(Collider2D other) {
        if(other != null) { 

            if(other.gameObject.tag == "Player") { 
                // The registry is looked up on the Player collider's parent object, not on the
                // collider itself, so that collider needs a parent.
                var registry = other.gameObject.transform.parent.gameObject.GetComponent<GravityRegistry>();
                if(registry != null) {
                    registry.Register(m_effector);
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if(other!= null && !NeverUnregister) { 
            if(other.gameObject.tag == "Player") {
                var registry = other.gameObject.transform.parent.gameObject.GetComponent<GravityRegistry>();
                if(registry != null) {
                    registry.Unregister(m_effector);
                }
            }
        }
    }      
    #endregion


}
