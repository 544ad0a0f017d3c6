using System;

/// <summary>
/// A receiver with a hull: damage is taken from the hull, and at 0 it is destroyed.
/// </summary>
public class Destructible : DamageReceiver {
    public int HullStrength = 100;
    public event Action<Destructible> OnDestroyedByDamageEvent;

    private int m_damageTaken;
    private bool m_isDestroyed;

    public bool IsDestroyed {
        get {
            return m_isDestroyed;
        }
    }

    public override void ReceiveDamage(DamageInfo damage) {
        if (m_isDestroyed) {
            return;
        }
        // Listeners hear of the hit while IsDestroyed is still false.
        base.ReceiveDamage(damage);

        m_damageTaken += damage.Value;
        if (m_damageTaken >= HullStrength) {
            m_isDestroyed = true;
            if (OnDestroyedByDamageEvent != null) {
                OnDestroyedByDamageEvent(this);
            }
        }
    }
}
