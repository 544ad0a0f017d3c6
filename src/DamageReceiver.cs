/*
 * ReceiveDamage only raises OnReceiveDamageEvent with this receiver and the damage; Destructible
 * overrides it to count damage against its hull.
 */
using System;
using UnityEngine;

public class DamageReceiver : MonoBehaviour {
    public event Action<DamageReceiver, DamageInfo> OnReceiveDamageEvent;

    public virtual void ReceiveDamage(DamageInfo damage) {
        if (OnReceiveDamageEvent != null) {
            OnReceiveDamageEvent(this, damage);
        }
    }
}
