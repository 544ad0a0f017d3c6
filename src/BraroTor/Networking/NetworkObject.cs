/*
 * Keeps a static registry of networked objects keyed by id. Each object is backed by a BinaryBlob
 * whose first six bytes hold the id, a type byte and a state byte, and subclasses extend this
 * layout in createBlob. Incoming blobs are wrapped with the BinaryBlob constructor and merged by
 * Update, which registers new ids or swaps the blob into the existing entry. On the client,
 * OnTypeDiscoveredEvent and OnDestroyedEvent are queued to UnitySyncObject when an object's type
 * becomes known or it turns Destroyed.
 */
using BraroTor.Threading;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraroTor.Networking
{
    public class NetworkObject
    {
        public delegate void DestroyedAction(NetworkObject nObject);
        public delegate void ThatIsTypeDiscoveredAction(NetworkObject nObject, SyncThatIsType type);

        private static Dictionary<int, NetworkObject> m_networkObjects = new Dictionary<int, NetworkObject>();
        /// <summary>
        /// The last id handed out by the parameterless constructor, so ids made in a process start
        /// at 1.
        /// </summary>
        private static int m_lastId = 0;
        private static bool m_server = false;

        protected BinaryBlob m_blob;
        private Watch m_lastUpdate = new Watch();
        /// <summary>
        /// Ring of the last three update intervals in seconds. All slots start at 0.
        /// </summary>
        private float[] m_lastUpdateHistory = new float[3];
        private int m_historyCursor = 0;
        private volatile bool m_isCreated = false;

        /// <summary>
        /// Server-side creation: it logs a warning on a client but proceeds, takes the next id and
        /// registers itself through Update. createBlob is virtual, so a subclass override already
        /// runs here.
        /// </summary>
        public NetworkObject()
        {
            if (!IsServer)
                Debug.Log("Client calling server code.");

            m_blob = createBlob(++m_lastId);
            Update(this);
        }

        /// <summary>
        /// Binds a typed wrapper to an id. If the id is already registered, this instance adopts
        /// its blob and replaces the registry entry, so later merges update this wrapper. Otherwise
        /// it is registered with a fresh zeroed blob and its timer starts.
        /// </summary>
        public NetworkObject(int id)
        {
            m_blob = createBlob(id);
            lock (m_networkObjects)
            {
                if (m_networkObjects.ContainsKey(id))
                {
                    m_blob = m_networkObjects[id].Blob;
                    m_networkObjects[id] = this;
                }
                else
                {
                    m_networkObjects.Add(id, this);
                    m_lastUpdate.Start();
                }
            }
        }

        /// <summary>
        /// Wraps existing bytes without registering them, as the receive passes do for each object
        /// packet before calling Update.
        /// </summary>
        public NetworkObject(BinaryBlob blob)
        {
            m_blob = blob;
        }

        public static event DestroyedAction OnDestroyedEvent;
        public static event ThatIsTypeDiscoveredAction OnTypeDiscoveredEvent;

        protected virtual BinaryBlob createBlob(int id)
        {
            // Capacity 0 only sets the initial buffer, and the stream grows as fields are appended
            // through BlobWriter.
            var blob = new BinaryBlob(0);
            blob.BlobWriter.Write(id);
            blob.BlobWriter.Write((byte)0); // 4
            blob.BlobWriter.Write((byte)0); // 5
            return blob;
        }

        public Watch LastUpdate
        {
            get
            {
                return m_lastUpdate;
            }
        }

        /// <summary>
        /// Mean of the three stored intervals. For example, after a single 0.3 s interval the other
        /// two slots are still 0, giving 0.1.
        /// </summary>
        public float LastUpdateAvg
        {
            get
            {
                float sum = 0;
                foreach (var update in m_lastUpdateHistory)
                {
                    sum += update;
                }
                return sum / m_lastUpdateHistory.Length;
            }
        }        

        /// <summary>
        /// Stores the seconds since the last reset in the current slot, advances the cursor with
        /// wrap-around at 3, and resets the watch.
        /// </summary>
        protected void updateLastUpdate()
        {
            m_lastUpdateHistory[m_historyCursor++] = (float)LastUpdate.ElapsedSeconds;
            if (m_historyCursor == m_lastUpdateHistory.Length)
                m_historyCursor = 0;

            LastUpdate.Reset();
        }

        public static bool IsServer
        {
            get
            {
                return m_server;
            }
            set
            {
                m_server = value;
            }
        }

        public int ObjectId
        {
            get
            {
                return m_blob.ReadInt(0);
            }
            private set
            {
                m_blob.WriteInt(0, value);
            }
        }

        public bool IsSync
        {
            get
            {
                return false;
            }
        }

        public SyncThatIsType ThatIsType
        {
            get
            {
                return (SyncThatIsType)Blob.ReadByte(4);
            }
            set
            {
                Blob.WriteByte(4, (byte)value);
            }
        }

        public NetworkObjectState ObjectState
        {
            get
            {
                return (NetworkObjectState)m_blob.ReadByte(5);
            }
            // Every assignment reruns the destruction check, even when the state does not change.
            set
            {
                m_blob.WriteByte(5, (byte)value);
                invokeDestroyed();
            }
        }

        /// <summary>
        /// Runs after the state or blob is assigned, and from Update for an unregistered object
        /// that arrives Destroyed. An object of type DoesNotExist is first set to Destroyed, which
        /// re-enters this method through the setter and does the Destroyed work there. A Destroyed
        /// object queues OnDestroyedEvent and, on the client only, leaves the registry at once.
        /// </summary>
        private void invokeDestroyed()
        {
            if(ThatIsType == SyncThatIsType.DoesNotExist && ObjectState != NetworkObjectState.Destroyed)
            {
                ObjectState = NetworkObjectState.Destroyed;
                return;
            }

            if (ObjectState == NetworkObjectState.Destroyed)
            {
                if (OnDestroyedEvent != null)
                {
                    UnitySyncObject.Singleton.Enqueue(new SyncObjectTask((objects) =>
                    {
                        OnDestroyedEvent.Invoke(this);
                        return null;
                    }));
                }

                if (!IsServer)
                    RemoveObject(this);
            }
        }

        /// <summary>
        /// Removing an id that is not registered does nothing.
        /// </summary>
        public static void RemoveObject(NetworkObject nObject)
        {
            lock (m_networkObjects)
                m_networkObjects.Remove(nObject.ObjectId);
        }

        public bool IsCreated
        {
            get
            {
                return m_isCreated;
            }
            set
            {
                m_isCreated = value;
            }
        }

        public BinaryBlob Blob
        {
            get
            {
                return m_blob;
            }
            // Replacing the blob swaps in every field at once, then checks whether the new state
            // means destruction.
            set
            {
                m_blob = value;
                invokeDestroyed();
            }
        }

        /// <summary>
        /// Skips objects that are already Destroyed, so this call does not queue the event a second
        /// time.
        /// </summary>
        public static void Destroy(NetworkObject nObject)
        {
            if (nObject.ObjectState != NetworkObjectState.Destroyed)
            {
                nObject.ObjectState = NetworkObjectState.Destroyed;
            }
        }

        protected virtual void onDestroyed()
        {            
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers such as serverSend and CleanUp can
        /// iterate while removing objects.
        /// </summary>
        public static List<NetworkObject> NetworkObjects
        {
            get
            {                
                lock (m_networkObjects)
                    return m_networkObjects.Values.ToList();
            }
        }

        public static NetworkObject GetNetworkObject(int id)
        {
            lock (m_networkObjects)
                if (m_networkObjects.ContainsKey(id))
                    return m_networkObjects[id];

            return null;
        }

        public static void UpdateState(KeyValuePair<int, SyncThatIsType> [] thatIs)
        {
            foreach (var item in thatIs)
                UpdateState(item);
        }

        public static void UpdateState(KeyValuePair<int, SyncThatIsType> thatIs)
        {
            UpdateState(thatIs.Key, thatIs.Value);
        }

        /// <summary>
        /// Ids not in the registry are ignored. For a known id, its update timing is recorded and
        /// its type byte overwritten; writing the type does not itself run the destruction check.
        /// </summary>
        public static void UpdateState(int objectId, SyncThatIsType type)
        {
            lock (m_networkObjects)
            {
                if (m_networkObjects.ContainsKey(objectId))
                {
                    m_networkObjects[objectId].updateLastUpdate();
                    m_networkObjects[objectId].ThatIsType = type;
                }
            }
        }

        /// <summary>
        /// Reading this has side effects: every id it returns has its update timer reset.
        /// </summary>
        public static int[] UnkownObjectIds
        {
            get
            {
                List<int> ids = new List<int>();
                foreach (var nObj in NetworkObjects)
                {
                    if(nObj.ThatIsType == SyncThatIsType.Unknown || nObj.m_lastUpdate.ElapsedSeconds > 0.3)
                    {
                        ids.Add(nObj.ObjectId);
                        nObj.updateLastUpdate();
                    }
                }
                return ids.ToArray();
            }
        }

        public static void CleanUp()
        {
            foreach (var nbObj in NetworkObjects)
            {
                if (nbObj.ObjectState == NetworkObjectState.Destroyed)
                    RemoveObject(nbObj);
            }
        }

        /// <summary>
        /// Client only: once the type byte is known, OnTypeDiscoveredEvent fires a single time.
        /// IsCreated is set only when a handler exists, so an object found before anyone subscribes
        /// is still announced on a later update.
        /// </summary>
        private void checkCreated()
        {
            if(ThatIsType != SyncThatIsType.Unknown && !IsCreated && !IsServer)
            {
                if(OnTypeDiscoveredEvent != null)
                {
                    IsCreated = true;
                    UnitySyncObject.Singleton.Enqueue(new SyncObjectTask((objects) =>
                    {
                        OnTypeDiscoveredEvent.Invoke(this, ThatIsType);
                        return null;
                    }));
                }
            }
        }

        /// <summary>
        /// Merges a received or newly made object. A new id is registered unless it arrives
        /// Destroyed, in which case only the destruction check runs. A known id records update
        /// timing and takes the new blob, so the registered instance, possibly a typed subclass,
        /// now reads the incoming fields.
        /// </summary>
        public static void Update(NetworkObject nbobject)
        {
            lock (m_networkObjects)
            {
                if (!m_networkObjects.ContainsKey(nbobject.ObjectId))
                {
                    if (nbobject.ObjectState != NetworkObjectState.Destroyed)
                    {
                        nbobject.checkCreated();
                        m_networkObjects.Add(nbobject.ObjectId, nbobject);
                    }
                    else
                    {
                        nbobject.invokeDestroyed();
                    }
                }
                else
                {
                    var obj = m_networkObjects[nbobject.ObjectId];
                    obj.updateLastUpdate();
                    obj.Blob = nbobject.Blob;
                    
                    obj.checkCreated();
                }
            }
        }

        /// <summary>
        /// Identity is the object id, so distinct wrappers over the same id compare equal and hash
        /// alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as NetworkObject;
            if (other == null)
                return false;

            return other.ObjectId == ObjectId;
        }

        public override int GetHashCode()
        {
            return ObjectId;
        }
    }
}
