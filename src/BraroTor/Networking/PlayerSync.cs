/*
 * Tracks which PlayerObject belongs to this client. RequestMyPlayer schedules a SyncPlayer
 * request, and the server's reply reaches InvokePlayerSync, which looks up the player object on
 * UnitySyncObject's queue and sets MyPlayer. If the object is not known yet, it clears MyPlayer
 * and asks the server what that id is. OnPlayerSyncEvent fires whenever MyPlayer changes,
 * including to null.
 */
using BraroTor.Networking;
using BraroTor.Threading;

namespace BraroTor.Networking
{
    public class PlayerSync
    {
        public delegate void PlayerSyncAction(PlayerObject player);

        public static event PlayerSyncAction OnPlayerSyncEvent;
        private static PlayerObject m_myPlayer = null;

        public static void RequestMyPlayer()
        {
            // The server does not read the id sent here; it replies with the player id registered
            // for this client's endpoint.
            NetworkLoop.SchedulePacket(new SyncPlayer(-1));
        }

        public static PlayerObject MyPlayer
        {
            get
            {
                // Reading can itself raise the event: once the player's entity is Destroyed, the
                // getter clears MyPlayer through the setter.
                if (m_myPlayer != null)
                    if (m_myPlayer.Entity.ObjectState == NetworkObjectState.Destroyed)
                        MyPlayer = null;
                return m_myPlayer;
            }
            // The event fires only when the new value differs from the old one.
            set
            {
                var current = m_myPlayer;
                m_myPlayer = value;
                if (m_myPlayer != current)
                    InvokePlayerSyncEvent(value);
            }
        }

        public static void InvokePlayerSyncEvent(PlayerObject player)
        {
            if(OnPlayerSyncEvent != null)
            {
                OnPlayerSyncEvent.Invoke(player);
            }
        }

        public static void InvokePlayerSync(SyncPlayer packet)
        {
            UnitySyncObject.Singleton.Enqueue(new SyncObjectTask((objects) => {
                var pObject = PlayerObject.GetPlayerObject(packet.PlayerId);
                if (pObject != null)
                {
                    MyPlayer = pObject;
                    UnityEngine.Debug.Log("Found that my player is: " + pObject.Entity.ObjectId);
                }
                else
                {
                    MyPlayer = null;
                    var what = new SyncWhatIs();
                    what.AddWhatIs(packet.PlayerId);
                    NetworkLoop.SchedulePacket(what);
                    UnityEngine.Debug.Log("Could not find player id: " + packet.PlayerId);
                }
                return null;
            }));
        }

    }
}
