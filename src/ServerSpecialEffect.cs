using UnityEngine;
using BraroTor.Networking;

/// <summary>
/// Shows on clients the explosions that the server creates as network objects.
/// </summary>
public class ServerSpecialEffect {
    private static bool m_init = false;

    public static void Init() {
        if (!m_init) {
            m_init = true;
            NetworkObject.OnTypeDiscoveredEvent += OnExplosionDiscovered;
        }
    }

    public static void OnExplosionDiscovered(NetworkObject nObject, SyncThatIsType type) {
        if (type == SyncThatIsType.Explosion) {
            SpecialEffects.CreateExplosion(Vector2.zero, new NetworkExplosion(nObject.ObjectId).Magnitude);
        }
    }
}
