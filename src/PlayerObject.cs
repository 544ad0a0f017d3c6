/*
 * Player ship component that shows a NetworkEntity. Clients interpolate its position and rotation
 * and update its hull bar each frame. On the server, the Destructible's damage events update the
 * hull, the score and damage books, and kill messages, and destruction by damage destroys the
 * network object. Static handlers, hooked once by Init, spawn a ship when a new Player-typed
 * network object is discovered and remove it with an explosion when it is destroyed. After
 * destruction, the server deals radius heat damage around the wreck.
 */
using UnityEngine;
using System.Linq;
using BraroTor.Networking;
using BraroTor;
using NetworkPlayer = BraroTor.Networking.NetworkPlayer;

[RequireComponent(typeof(Destructible))]
public class PlayerObject : NetworkGameObject {
    /// <summary>
    /// Raised from onAfterDestroyed, after the radius damage and the base hook.
    /// </summary>
    public event System.Action OnDestroyedEvent;

    private ResourceBar m_hullBar;
    private IPlayerController m_playerController;
    private Destructible m_destructible;

    /// <summary>
    /// Fed one entity position per ClientLateUpdate and reset to the entity position on the server
    /// in Start; AveragePosition reads its average.
    /// </summary>
    private AverageVector2 m_avgPosition = new AverageVector2(10);
    public Vector2 AveragePosition {
        get {
            return m_avgPosition.Average();                    
        }
    }
    protected override void Start() {
        
        m_destructible = GetComponent<Destructible>();
        m_hullBar = ResourceBar.SpawnResourceBar(gameObject);
        Radar.AddIndicator(RadarIndicator.SpawnRadarIndicator(gameObject));
        SetEngineTrailColor(Entity.EntityColor);
        SetPlayerColor(Entity.EntityColor);

        // Clients make the body kinematic so physics forces do not move it and only network
        // positions drive the transform.
        if (!NetworkObject.IsServer) {
            Rigidbody2D rb = gameObject.GetComponent<Rigidbody2D>();
            if(rb!= null) { 
                rb.isKinematic = true;
            }
        }

        if (NetworkObject.IsServer) {
            // Damage handling is wired only on the server; clients just display Entity.Hull.
            m_destructible.OnDestroyedByDamageEvent += OnDestroyedByDamage;
            m_destructible.OnReceiveDamageEvent += OnReceiveDamage;
            Entity.Hull = m_destructible.HullStrength;
            m_avgPosition.Reset(Entity.Position);
            if (PlayerSync.MyPlayer == this) {
                LineOfFireIndicator.SpawnLineOfFireIndicator(gameObject);
            }
        }      
    }

    /// <summary>
    /// Represents the player that sent the object if syncronized, or null
    /// </summary>
    public NetworkPlayer NetworkPlayer {
        get {
            // Player ids are compared with this object's network id in a linear search; the result
            // is null when no player matches.
            foreach (NetworkPlayer networkPlayer in NetworkPlayer.NetworkPlayers) {
                if (networkPlayer.PlayerId == NObject.ObjectId) {
                    return networkPlayer;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Represents the player that sent the object if synchronized, or null
    /// </summary>
    public Player Player {
        get {
            foreach(Player networkPlayer in Player.Players) {
                if(networkPlayer.PlayerId == NObject.ObjectId) {
                    return networkPlayer;
                }
            }
            return null;
        }
    }

    private void SetPlayerColor(Color playercolor) {
        //Find child objects tagged "PlayerColor" and set their sprite renderer color
        foreach (SpriteRenderer renderer in gameObject.GetComponentsInChildren<SpriteRenderer>()) {
            if (renderer.gameObject.tag == "PlayerColor") {
                // Alpha is forced to 1, so tagged sprites are always fully opaque whatever the
                // entity color's alpha.
                playercolor.a = 1;
                renderer.color = playercolor;
            }
        }
    }

    private void SetEngineTrailColor(Color color) {
        foreach (ParticleSystem system  in gameObject.GetComponentsInChildren<ParticleSystem>()) {
            if (system != null) {
                system.startColor = Entity.EntityColor;
            }
        }
    }

    private static bool m_init = false;
    public static void Init() {
        if (!m_init) {
            m_init = true;
            NetworkObject.OnTypeDiscoveredEvent += OnNetworkPlayerDiscovered;
            NetworkObject.OnDestroyedEvent += OnNetworkPlayerDestroyed;
        }
    }

    #region On Damage Events
    /// <summary>
    /// This method is called when the entity receives damage from the health component.
    /// </summary>
    /// <param name="sender">The health component of this entity</param>
    /// <param name="damage">the cumulative damage sent to this entity</param>
    public void OnReceiveDamage(DamageReceiver sender, DamageInfo damage) {
        // Example: with hull 30 and a hit of 50, newHull is max(0, -20) = 0 and the attacker is
        // credited only min(50, 30) = 30. Because the hull then reaches 0, a death is counted, a
        // kill is counted for any other attacker, and a kill message is printed.
        if (!((Destructible)sender).IsDestroyed) {
            int newHull = Mathf.Max(0, Entity.Hull - damage.Value);
            Player thisPlayer = Player; Player damagePlayer = damage.Sender;
            // Self-damage is never recorded, and nothing is recorded when this ship has no owning
            // player.
            if (damagePlayer != thisPlayer && thisPlayer != null) {
                Player.PlayerDamageBook.AddDamage(damagePlayer, Mathf.Min(damage.Value, Entity.Hull));
            }

            Entity.Hull = newHull;
            if (Entity.Hull == 0) {
                if (thisPlayer != null) {
                    thisPlayer.PlayerScoreBook.Deaths++;
                }
                if (damagePlayer != null && thisPlayer != null) {
                    // A self-kill counts a death but no kill.
                    if (damagePlayer != thisPlayer) damagePlayer.PlayerScoreBook.Kills++;
                    ChatRpc.PrintSystem(
                        GetPlayerMessage(Player.PlayerName) +
                        " was killed by " +
                        damagePlayer.UnityPlayerObject.GetPlayerMessage(damagePlayer.PlayerName));
                } else if(thisPlayer != null){
                    ChatRpc.PrintSystem(GetPlayerMessage(Player.PlayerName) + " was killed by NULL");
                }
                if (thisPlayer != null) {
                    // The damage book is cleared after death, so the next life starts with an
                    // empty damage record.
                    thisPlayer.PlayerDamageBook.ClearDamage();
                }
            }
        }

    }

    /// <summary>
    /// Called by health compnonent when the object has no hull strength remaining.
    /// </summary>
    /// <param name="sender">The hull component that sent the event</param>
    public void OnDestroyedByDamage(Destructible sender) {
        if (!NetworkObject.IsServer) {
            Debug.Log("Client executing server code!!");
        }
        NetworkObject.Destroy(NObject);
    }
    #endregion

    public Vector2 LerpPosition{
        get {
            // Moves a fraction of 5 * deltaTime toward the entity position; at deltaTime 0.02 that
            // is 10% of the gap.
            return Vector3.Lerp(transform.position, Entity.Position, Time.deltaTime*5);
        }
    }


    public override void ServerUpdate() {
        base.ServerUpdate();
    }

    public override void ClientUpdate() {
        base.ClientUpdate();
        //Player doesn't exist, find refernced player...
        if(Entity != null) {
            // A client without its own player asks for it again on every frame until
            // PlayerSync.MyPlayer is set.
            if(PlayerSync.MyPlayer == null && !NetworkObject.IsServer) {
                PlayerSync.RequestMyPlayer();
            }
            gameObject.transform.position = GetInterpolatedPosition(gameObject.transform.position, Entity.Velocity);//Use Interpolation 
            DebugExt.DrawCross(AveragePosition, 10);
            Vector3 euler = gameObject.transform.eulerAngles;
            euler.z = Entity.Rotation;
            gameObject.transform.eulerAngles = euler;
            // Hull over HullStrength as a float, e.g. 30 / 100 = 0.3; without the cast, integer
            // division would give 0.
            m_hullBar.SetBar(Entity.Hull / (float)m_destructible.HullStrength);
        }
    }

    public override void ClientLateUpdate() {
        base.ClientLateUpdate();
        Debug.DrawLine(Entity.Position, Entity.Position + Entity.Velocity);
        m_avgPosition.AddValue(Entity.Position);
    }

    public static GameObject SpawnPlayer(IPlayerController playerController) {
        // -1 makes SpawnPlayer(int) use the parameterless NetworkEntity constructor instead of a
        // given id.
        GameObject obj = SpawnPlayer(-1);
        obj.GetComponent<PlayerObject>().PlayerController = playerController;
        return obj;
    }

    public static GameObject SpawnPlayer(int id) {
        PlayerObject po = SpawnObject<PlayerObject>("Ships/ShipAiOrbital");
        if (id == -1) {
            po.Entity = new NetworkEntity();
        } else {
            po.Entity = new NetworkEntity(id);
        }
        // Both the entity and the transform get the spawn point, so the first interpolated frame
        // starts where the entity is.
        po.Entity.Position = SpawnPoint.RandomSpawnPoint;
        po.gameObject.transform.position = po.Entity.Position;
        if (po == PlayerSync.MyPlayer) {
           LineOfFireIndicator.SpawnLineOfFireIndicator(po.gameObject);
        }
        //Give player line of fire!

        return po.gameObject;
    }

    public static PlayerObject GetPlayerObject(int id) {
        var objs = GameObject.FindObjectsOfType<PlayerObject>();
        foreach (PlayerObject obj in objs) {
            if (obj.Entity.ObjectId == id) {
                return obj;
            }
        }
        return null;
    }

    protected override void onAfterDestroyed() {
        if (NetworkObject.IsServer) {
            Player p = Player;
            if(p != null) { 
                // Heat damage with value 80 and a radius argument of 50, credited to the owning
                // player when there is one.
                DamageSender.SendRadiusDamage(gameObject, new DamageInfo(DamageInfo.DType.Heat, 80, Player.PlayerId), 50);
            } else {
                DamageSender.SendRadiusDamage(gameObject, new DamageInfo(DamageInfo.DType.Heat, 80), 50);
            }
        }
        base.onAfterDestroyed();
        if (OnDestroyedEvent != null) {
            OnDestroyedEvent();
        }
    }

    public string GetPlayerMessage(string msg) {
        // EntityColor is a Color32, so each component is a byte and X2 gives its two hex digits.
        var hex = string.Format("#{0:X2}{1:X2}{2:X2}", Entity.EntityColor.r, Entity.EntityColor.g, Entity.EntityColor.b);
        return new GameText(msg, 14, hex).Message ;
    }

    public static void OnNetworkPlayerDiscovered(NetworkObject nObject, SyncThatIsType type) {
        if (type == SyncThatIsType.Player) {
            Debug.Log("new player discovered ID: " + nObject.ObjectId);
            // No ship is spawned when a PlayerObject with this id already exists.
            if (!NetworkGameObject.SpawnedExist<PlayerObject>(nObject.ObjectId)) { 
                Debug.Log("spawning player ID:"+nObject.ObjectId);
                SpawnPlayer(nObject.ObjectId);
            }
        }
    }

    public static void OnNetworkPlayerDestroyed(NetworkObject nObject) {
        if(nObject.ThatIsType == SyncThatIsType.Player) {
            PlayerObject player = PlayerObject.GetPlayerObject(nObject.ObjectId);
            if (player != null) {
                SpecialEffects.CreateExplosion(((NetworkEntity)nObject).Position, 2);
                Debug.Log("Destroying: " + player.NObject.ObjectId);
                // Unity defers Destroy to the end of the frame, so onAfterDestroyed can still use
                // this component and its gameObject.
                Destroy(player.gameObject);
                player.onAfterDestroyed();
            }
        }
    }

    /// <summary>
    /// Reading Entity gives null when NObject is not a NetworkEntity; setting it replaces NObject.
    /// </summary>
    public NetworkEntity Entity {
        get {
            return GetNetworkObject<NetworkEntity>();
        }
        set {
            NObject = value;
        }
    }
    


    public IPlayerController PlayerController {
        get {
            return m_playerController;
        }
        set {
            m_playerController = value;
        }
    }
}
