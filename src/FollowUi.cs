using UnityEngine;

/// <summary>
/// Keeps a UI element at its target's screen point; it is gone with its target.
/// </summary>
public class FollowUi : MonoBehaviour {
    public GameObject Target;

    protected virtual void Start() {
    }

    protected virtual void LateUpdate() {
        if (Target == null) {
            Destroy(gameObject);
            return;
        }
        transform.position = Camera.main.WorldToScreenPoint(Target.transform.position);
    }
}
