using UnityEngine;

/// <summary>
/// Turns the object about z so that its up faces a screen point.
/// </summary>
public class AdjustRotation : MonoBehaviour {
    public Vector3 TargetPoint;

    void LateUpdate() {
        Vector2 direction = TargetPoint - transform.position;
        Vector3 euler = transform.eulerAngles;
        euler.z = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
        transform.eulerAngles = euler;
    }
}
