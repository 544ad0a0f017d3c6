/*
 * Damage is a type, a value and the PlayerId of its cause. Sender resolves that id by scanning
 * Player.Players. It yields null for 0, or for an id no current player holds, such as after that
 * player respawned with a new ship id.
 */
using BraroTor.Networking;

[System.Serializable]
public struct DamageInfo {
    public enum DType {
        Heat
    }

    public DType Type;
    public int Value;
    /// <summary>
    /// The PlayerId of the player who caused the damage; 0 for none.
    /// </summary>
    public int SenderId;

    /// <summary>
    /// The two-argument form sets SenderId to 0, so Sender is null; the missile prefab's damage is
    /// built this way.
    /// </summary>
    public DamageInfo(DType type, int value) : this(type, value, 0) {
    }

    public DamageInfo(DType type, int value, int senderId) {
        Type = type;
        Value = value;
        SenderId = senderId;
    }

    public Player Sender {
        get {
            if (SenderId == 0) {
                return null;
            }
            foreach (Player player in Player.Players) {
                if (player.PlayerId == SenderId) {
                    return player;
                }
            }
            return null;
        }
    }
}
