/*
 * Base component that ties a Unity object to a NetworkObject and splits each Unity update into a
 * client hook, which always runs, and a server hook, which also runs when NetworkObject.IsServer
 * is set. Static helpers load and instantiate prefabs and find spawned instances by object id.
 * They also start the network loop as a client that joins a server on port 1100, or as a server
 * listening on port 1100 that handles joins and dropped connections. Both start paths call initAll
 * first, which hooks each object type's static network event handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using BraroTor.Networking;
using BraroTor;
using NetworkPlayer = BraroTor.Networking.NetworkPlayer;

public class NetworkGameObject : MonoBehaviour {

    private NetworkObject nObject;
    /// <summary>
    /// The flag is shared by all instances, so the destroyed handler is added to the static event
    /// once, however often Init is called.
    /// </summary>
    private static bool m_init = false;

    private Vector2 m_lastPosition;

    //For static methods needed once.
    public static void Init() {
        if (!m_init) {
            NetworkObject.OnDestroyedEvent += new NetworkObject.DestroyedAction(OnUnkownDestroyed);
            m_init = true;
        }
    }

    public NetworkObject NObject {
        set {
            nObject = value;
        }
        get {
            return nObject;
        }
    }

    /// <summary>
    /// Usefull method to get generic object instead of using NObject.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetNetworkObject<T>() where T : NetworkObject {
        // Returns null when NObject is unset or of a different type, because the cast uses as.
        return NObject as T;
    }


    protected virtual void Start() {


    }

    protected virtual void Update() {
        ClientUpdate();
        if (NetworkObject.IsServer) {
            ServerUpdate();
        }
    }

    protected virtual void FixedUpdate() {
        ClientFixedUpdate();
        if (NetworkObject.IsServer) {
            ServerFixedUpdate();
        }
    }

    protected virtual void LateUpdate() {
        ClientLateUpdate();
        if (NetworkObject.IsServer) {
            ServerLateUpdate();
        }
    }

    /// <summary>
    /// Fires after destroyed but before GameObject.Destroy is inovked. Reference to NGO is still valid.
    /// </summary>
    protected virtual void onAfterDestroyed() {

    }

    /// <summary>
    /// This function will search itself, its children and its parents for a component type of T
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T GetRelativeComponent<T>() where T : MonoBehaviour {
        T component = GetComponent<T>();
        if (component == null) {
            component = GetComponentInChildren<T>();
        }
        if (component == null) {
            component = GetComponentInParent<T>();
        }
        return component;
    }

    /// <summary>
    /// Spawn
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="prefab"></param>
    /// <returns></returns>
    public static T SpawnObject<T>(string prefab)where T:NetworkGameObject {
        UnityEngine.Object obj = Resources.Load("Prefabs/" + prefab);
        return (Instantiate(obj) as GameObject).GetComponent<T>();
    }

    public static T SpawnObject<T>(UnityEngine.Object obj) where T : NetworkGameObject {
        return (Instantiate(obj) as GameObject).GetComponent<T>();
    }

    public static bool SpawnedExist<T>(int id) where T : NetworkGameObject {
        T ngo = FindSpawnedObject<T>(id);
        if (ngo != null) {
            return true;
        }
        return false;
    }

    public static T FindSpawnedObject<T>(int id) where T:NetworkGameObject {
        // Linear scan over every active T in the scene on each call; the first one whose NObject
        // id matches is returned.
        T[] networkGameObjects = GameObject.FindObjectsOfType<T>();
        foreach (T ngo in networkGameObjects) {
            if (ngo.NObject.ObjectId == id) {
                return ngo;
            }
        }
        return null;
    }

    //---------- NETWORK METHODS -------------//
    public static void OnPlayerJoin(SyncJoin join) {
        // Only a join from an endpoint with no known player creates, spawns and scores a player;
        // repeated joins from the same endpoint change nothing.
        NetworkPlayer p = NetworkPlayer.GetPlayer(join.ClientEndpoint);
        if (p == null) {
            p = new NetworkPlayer(join.PlayerName, join.ClientEndpoint);
            PlayerObject ps = p.SpawnPlayer();
            ChatRpc.PrintSystem(ps.GetPlayerMessage(join.PlayerName + " joined"));
            PlayerScore.Add(p.PlayerNetworkScore);
        }
    }

    public static void OnDropConnection(System.Net.IPEndPoint endpoint) {
        Debug.Log("OnDropConnection");
        NetworkPlayer p = NetworkPlayer.GetPlayer(endpoint);
        // The player is looked up by endpoint before RemovePlayer drops it, so its object and
        // score entry can still be reached here.
        p.NPlayerObject.ObjectState = NetworkObjectState.Destroyed;
        PlayerScore.Remove(p.PlayerNetworkScore);
        NetworkPlayer.RemovePlayer(endpoint);
    }


    public static void OnUnkownDestroyed(NetworkObject nObject) {
        // Handles only objects whose type is unknown or does not exist; typed objects, such as
        // players, are handled elsewhere, for example by PlayerObject.OnNetworkPlayerDestroyed.
        if (nObject.ThatIsType == SyncThatIsType.DoesNotExist || nObject.ThatIsType == SyncThatIsType.Unknown) {
            Debug.Log("Destroying object of unkown type: " + nObject.ObjectId);
            NetworkGameObject ngobject = FindSpawnedObject<NetworkGameObject>(nObject.ObjectId);
            if (ngobject == null) {
                Debug.Log("Could not find object: " + nObject.ObjectId);
                return; 
            }
            Destroy(ngobject.gameObject);
        }
    }

    public virtual void ServerUpdate() {
        
    }
    public virtual void ClientUpdate() {
    }
    public virtual void ServerFixedUpdate() {

    }
    public virtual void ClientFixedUpdate() {
    }
    public virtual void ServerLateUpdate() {
        
    }
    public virtual void ClientLateUpdate() {

    }

    public static void InitAllClient(string serverAddress) {
        // When the loop is already running, setup is skipped and only another join packet is sent.
        if (!NetworkLoop.IsRunning) {
            initAll();
            NetworkLoop.StartClient(new TransportConnection(new UdpTransportLayer() {
                RemoteEndpoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(serverAddress), 1100)
            }));
        }
        SyncJoin join = new SyncJoin(AppValues.GetValue("PlayerName"));
        NetworkLoop.SchedulePacket(join);
    }

    public static void InitAllServer() {
        initAll();
        // The server listens on 1100, the same port that InitAllClient targets on the remote
        // address.
        UdpTransportBroadcaster broadcaster = new UdpTransportBroadcaster(1100);
        broadcaster.OnDropConnection += OnDropConnection;
        NetworkLoop.StartServer(new TransportConnection(broadcaster));
        NetworkLoop.OnPlayerJoin += OnPlayerJoin;
        Instantiate(Resources.Load("Prefabs/ServerPrefab"));
        while (!NetworkObject.IsServer) ;
        LocalPlayer player = new LocalPlayer(AppValues.GetValue("PlayerName"));
        player.SpawnPlayer();
    }

    private  static void initAll() {
        NetworkGameObject.Init();
        PlayerObject.Init();
        PlayerScore.Init();
        ProjectileObject.Init();
        ServerSpecialEffect.Init();
    }

    public Vector2 GetInterpolatedPosition(Vector2 position, Vector2 velocity) {
        // On a client, a changed network position is returned directly and remembered; otherwise
        // the position is moved ahead by one frame of velocity, e.g. (0,0) with velocity (10,0)
        // and deltaTime 0.02 gives (0.2,0). NObject must be a NetworkMovingObject here, or the
        // cast throws. The server gets the position unchanged.
        if (!NetworkObject.IsServer) {
            if (m_lastPosition != ((NetworkMovingObject)NObject).Position) {
                m_lastPosition = ((NetworkMovingObject)NObject).Position;
                return m_lastPosition;
            }
            return position + velocity * Time.deltaTime;
        }
        return position;
    }
}
