/*
 * Receivers are found with GetComponentInParent, so a collider on a child object reaches the
 * receiver on an ancestor. SendRadiusDamage instead checks every receiver in the scene by distance
 * between transform positions.
 */
using UnityEngine;
using Enforcer;
using BraroTor.Networking;

/// <summary>
/// Sends its damage, on the server, to the first receiver its trigger touches, then expires.
/// </summary>
public class DamageSender : MonoBehaviour {
    public DamageInfo Damage;
    private bool m_sent = false;

    void OnTriggerEnter2D(Collider2D other) {
        // Clients never apply damage, and m_sent stops any later trigger contact from sending
        // again.
        if (!NetworkObject.IsServer || m_sent) {
            return;
        }
        DamageReceiver receiver = other.GetComponentInParent<DamageReceiver>();
        if (receiver == null) {
            return;
        }
        m_sent = true;
        receiver.ReceiveDamage(Damage);

        LifeExistance life = GetComponent<LifeExistance>();
        if (life != null) {
            life.Expire();
        }
    }

    public static void SendRadiusDamage(GameObject origin, DamageInfo damage, float radius) {
        foreach (DamageReceiver receiver in FindObjectsOfType<DamageReceiver>()) {
            // With radius 5, a receiver exactly 5 units away is hit. Only a receiver on the origin
            // object itself is skipped.
            float distance = (receiver.transform.position - origin.transform.position).magnitude;
            if (receiver.gameObject != origin && distance <= radius) {
                receiver.ReceiveDamage(damage);
            }
        }
    }
}
