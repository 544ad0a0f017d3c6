/*
 * A remote player that is also its own input controller, driven by the last NetworkInput packet it
 * was given. The static helpers find or remove players by scanning Player.Players for
 * NetworkPlayer instances and comparing endpoints. Update stores the input and, when no live
 * player object exists, spawns one on the Unity sync queue and blocks until that spawn has run.
 * GetAxis and GetMousePosition then read from the stored packet and return zero values before any
 * input arrives.
 */
using BraroTor.Networking;
using System.Collections.Generic;
using System.Net;

namespace BraroTor.Networking
{
    public class NetworkPlayer : Player, IPlayerController
    {
        EndPoint m_playerEndpoint;
        NetworkInput m_networkInput;

        Watch m_lastPacket = new Watch();

        public NetworkPlayer(string playerName, IPEndPoint endpoint) :
            base(playerName)
        {
            m_playerEndpoint = endpoint;
            m_lastPacket.Start();
        }

        public EndPoint PlayerEndpoint
        {
            get { return m_playerEndpoint; }
        }

        /// <summary>
        /// Linear scan that returns null when nothing matches. IPEndPoint.Equals compares address
        /// and port, so the same host on another port counts as a different player.
        /// </summary>
        public static NetworkPlayer GetPlayer(IPEndPoint endpoint)
        {
            foreach(NetworkPlayer player in NetworkPlayers)
            {
                if(player.PlayerEndpoint.Equals(endpoint))
                {
                    return player;
                }
            }
            return null;
        }
        public override PlayerObject SpawnPlayer()
        {
            // PlayerId is taken from the spawned object's network id, so it is replaced on each
            // respawn.
            m_unityPlayerObject = PlayerObject.SpawnPlayer(this).
                GetComponent<PlayerObject>();
            PlayerId = m_unityPlayerObject.NObject.ObjectId;

            m_unityPlayerObject.Entity.EntityColor = PlayerColor;
            return m_unityPlayerObject;
        }

        public static bool RemovePlayer(IPEndPoint endpoint)
        {
            NetworkPlayer player = GetPlayer(endpoint);
            if(player != null)
            {
                // The score object is flagged destroyed before the base removal by PlayerId. An
                // unknown endpoint returns false and changes nothing.
                player.PlayerNetworkScore.ObjectState = NetworkObjectState.Destroyed;
                return Player.RemovePlayer(player.PlayerId);
            }
            return false;
        }

        public bool IsAlive
        {
            get
            {
                return NPlayerObject != null && NPlayerObject.ObjectState == NetworkObjectState.Exist;
            }
        }

        public static NetworkPlayer[] NetworkPlayers
        {
            get
            {
                // Builds a fresh array on each access, so callers get a snapshot of
                // Player.Players.
                List<NetworkPlayer> nets = new List<NetworkPlayer>();
                foreach(Player player in Player.Players)
                {
                    if(player is NetworkPlayer)
                    {
                        nets.Add(player as NetworkPlayer);
                    }
                }
                return nets.ToArray();
            }
        }

        public Watch PacketWatch
        {
            get { return m_lastPacket; }
        }

        public void Update(NetworkInput input)
        {
            m_networkInput = input;

            // A missing object and an object marked Destroyed both lead to a respawn.
            if((NPlayerObject != null && NPlayerObject.ObjectState == NetworkObjectState.Destroyed) ||
                NPlayerObject == null)
            {
                BraroTor.Threading.WaitableSyncTask task =
                    new BraroTor.Threading.WaitableSyncTask((objects) =>
                {
                    SpawnPlayer();
                    return null;
                }, null);

                UnitySyncObject.Singleton.Enqueue(task);
                // Blocks the calling thread until the queued spawn has run, so the next Update
                // sees the new object.
                task.WaitDone();
            }
        }
        public float GetAxis(int axis)
        {
            if(m_networkInput == null) { return 0; }
            // The first matching axis wins, and an axis code absent from the packet reads as 0.
            foreach(NetworkAxis naxis in m_networkInput.Axis)
            {
                if(naxis.Axis == axis)
                {
                    return naxis.AxisValue;
                }
            }
            return 0;
        }

        public float GetAxis(AxisCode code)
        {
            return GetAxis((int)code);
        }

        public UnityEngine.Vector2 GetMousePosition()
        {
            if(m_networkInput == null) { return default(UnityEngine.Vector2); }
            return m_networkInput.MousePosition;
        }
    }
}
