using UnityEngine;
using BraroTor.Networking;

namespace Enforcer {
    /// <summary>
    /// Gives an object a lifetime, counted down on the server. Expiring acts once: the watcher
    /// decides what follows, or the object is destroyed when there is none.
    /// </summary>
    public class LifeExistance : MonoBehaviour {
        public float LifeTime = 5f;

        private ILifetimeWatcher m_watcher;
        private bool m_expired = false;

        public void InstallLifeWatcher(ILifetimeWatcher watcher) {
            m_watcher = watcher;
        }

        public void Expire() {
            if (m_expired) {
                return;
            }
            m_expired = true;
            if (m_watcher != null) {
                m_watcher.Expire(gameObject);
            } else {
                Destroy(gameObject);
            }
        }

        void Update() {
            if (NetworkObject.IsServer && !m_expired) {
                LifeTime -= Time.deltaTime;
                if (LifeTime <= 0) {
                    Expire();
                }
            }
        }
    }
}
