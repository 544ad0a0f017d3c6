/*
 * Runs the network session through static state. StartServer or StartClient binds a
 * TransportConnection and starts two Loop workers, one receiving and one sending, both using the
 * current Interval. Each receive pass drains every waiting packet and dispatches it by transport
 * type to NetworkObject, RpcControl, NetworkPlayer or NetworkStringTable, and the server answers
 * sync requests immediately. Each send pass pushes its own traffic, then flushes the queue fed by
 * SchedulePacket, so scheduled packets leave on the next send pass. Stop ends both loops and drops
 * the connection.
 */
using BraroTor.Threading;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace BraroTor.Networking
{
    public class NetworkLoop
    {
        private static TransportConnection m_transportConnection = null;
        private static List<INetworkPacketHandler> m_packetHandlerList = new List<INetworkPacketHandler>();
        private static Thread m_thread = null;
        private static bool m_exit = false;
        private static Loop m_receiveLoop = null;
        private static Loop m_sendLoop = null;
        /// <summary>
        /// Interval for both loops, in Loop's own units. It is read only when the loops are
        /// created, so a new value takes effect at the next start.
        /// </summary>
        private static long m_interval = 50;
        private static bool m_running = false;
        /// <summary>
        /// Packets waiting for the next send pass, guarded by locking the queue itself.
        /// </summary>
        private static Queue<TransportPacket> m_scheduledPackets = new Queue<TransportPacket>();
        /// <summary>
        /// Measures time since the last string-table index broadcast. Only StartServer starts it,
        /// and only serverSend reads it.
        /// </summary>
        private static Watch m_indexWatch;

        public static event PlayerJoinAction OnPlayerJoin;

        public static long Interval
        {
            get
            {
                return m_interval;
            }
            set
            {
                m_interval = value;
            }
        }

        /// <summary>
        /// Sets NetworkObject.IsServer first. That flag keeps destroyed objects registered until
        /// serverSend has broadcast them and turns off type-discovery events.
        /// </summary>
        public static void StartServer(TransportConnection transportConnection)
        {
            NetworkObject.IsServer = true;
            m_transportConnection = transportConnection;
            UnitySyncObject.DebugLog("Server started");
            m_indexWatch = new Watch();
            m_indexWatch.Start();

            m_receiveLoop = new Loop(serverReceive);
            m_sendLoop = new Loop(serverSend);
            m_receiveLoop.IterationInterval = m_interval;
            m_sendLoop.IterationInterval = m_interval;

            m_receiveLoop.Start();
            m_sendLoop.Start();

            m_running = true;
        }

        /// <summary>
        /// The client start leaves IsServer unchanged and does not start the index watch.
        /// </summary>
        public static void StartClient(TransportConnection transportConnection)
        {
            m_transportConnection = transportConnection;

            m_receiveLoop = new Loop(clientReceive);
            m_sendLoop = new Loop(clientSend);
            m_receiveLoop.IterationInterval = m_interval;
            m_sendLoop.IterationInterval = m_interval;

            m_receiveLoop.Start();
            m_sendLoop.Start();

            m_running = true;
        }

        /// <summary>
        /// Requires a prior start, because the loops and connection are dereferenced without
        /// checks. Calling Stop twice throws, since the connection is null after the first call.
        /// </summary>
        public static void Stop()
        {
            m_receiveLoop.Stop();
            m_sendLoop.Stop();
            m_transportConnection.Close();
            m_transportConnection = null;
            m_running = false;
        }

        public static bool IsRunning
        {
            get
            {
                return m_running;
            }
        }

        public static void RegisterPacketHandler(INetworkPacketHandler packetHandler)
        {
            m_packetHandlerList.Add(packetHandler);
        }

        /// <summary>
        /// Sends at once on the caller's thread, bypassing the queue, and needs a started
        /// connection.
        /// </summary>
        public static void SendPacket(TransportPacket packet)
        {
            m_transportConnection.SendPacket(packet);
        }

        /// <summary>
        /// The packet goes out at the end of the next send pass, on either side.
        /// </summary>
        public static void SchedulePacket(TransportPacket packet)
        {
            lock (m_scheduledPackets)
                m_scheduledPackets.Enqueue(packet);
        }

        /// <summary>
        /// Drains the whole queue while holding its lock. Callers that schedule during a flush wait
        /// for it to finish, and their packets leave on the next pass.
        /// </summary>
        private static void commonSend()
        {
            lock (m_scheduledPackets)
                while (m_scheduledPackets.Count > 0)
                    m_transportConnection.SendPacket(m_scheduledPackets.Dequeue());
        }

        /// <summary>
        /// Runs one receive pass and then one send pass on the calling thread, which is the same
        /// work the two server loops do separately.
        /// </summary>
        public static void serverIteration()
        {
            serverReceive();
            serverSend();
        }

        /// <summary>
        /// Handles client sync requests: JoinSync raises OnPlayerJoin, PlayerSync replies with the
        /// caller's player id, and WhatIs replies with each object's type. All other sync kinds are
        /// ignored.
        /// </summary>
        private static void serverSync(SyncPacket packet)
        {
            switch (packet.SyncType)
            {
                case SyncPacketType.JoinSync:
                    SyncJoin joinPacket = new SyncJoin(packet.Payload);
                    // The endpoint is copied from the outer packet so the join handler can tell
                    // which client joined.
                    joinPacket.ClientEndpoint = packet.ClientEndpoint;

                    // The subscriber check happens now, but the handler runs later from
                    // UnitySyncObject's queue rather than inside this receive pass.
                    if (OnPlayerJoin != null)
                    {
                        UnitySyncObject.Singleton.Enqueue(new SyncObjectTask((objects) =>
                        {
                            OnPlayerJoin.Invoke(joinPacket);
                            return null;
                        }));
                    }
                    break;
                case SyncPacketType.PlayerSync:
                    {
                        // Only a known, living player gets an answer. The reply's id comes from
                        // the server's record for that endpoint, not from the request.
                        var player = NetworkPlayer.GetPlayer(packet.ClientEndpoint);
                        if(player != null && player.IsAlive)
                        {
                            SyncPlayer syncPlayer = new SyncPlayer(player.PlayerId);
                            syncPlayer.ClientEndpoint = packet.ClientEndpoint;
                            m_transportConnection.SendPacket(syncPlayer);
                        }
                    }
                    break;
                
                case SyncPacketType.WhatIs:
                    SyncWhatIs whatIs = new SyncWhatIs(packet.Payload);
                    SyncThatIs thatIs = new SyncThatIs();
                    // Every requested id gets an answer. Ids no longer registered are reported as
                    // DoesNotExist, which the client's destruction check turns into Destroyed.
                    foreach (var objId in whatIs.WhatIs)
                    {
                        var nbobj = NetworkObject.GetNetworkObject(objId);
                        if (nbobj != null)
                        {
                            thatIs.AddThatIs( new KeyValuePair<int, SyncThatIsType>(objId, nbobj.ThatIsType));
                        }
                        else
                        {
                            thatIs.AddThatIs(new KeyValuePair<int, SyncThatIsType>(objId, SyncThatIsType.DoesNotExist));
                        }
                    }
                    thatIs.ClientEndpoint = packet.ClientEndpoint;
                    m_transportConnection.SendPacket(thatIs);
                    break;
                case SyncPacketType.Empty:
                    break;
                case SyncPacketType.ClientSync:
                    break;
                case SyncPacketType.ServerSync:
                    break;
                default:
                    break;
            }
        }

        private static void serverReceive()
        {            
            // Handles every waiting packet in one pass, so a burst is fully processed before the
            // next send.
            while (m_transportConnection.HasPacketIncoming)
            {
                var packet = m_transportConnection.ReceivePacket();
                switch (packet.TypeCode)
                {
                    case TransportPacketType.Sync:
                        serverSync(new SyncPacket(packet.Payload) { ClientEndpoint = packet.ClientEndpoint } );                        
                        break;
                    case TransportPacketType.Object:
                        {
                            // The payload becomes an unregistered NetworkObject, and Update either
                            // registers it or swaps its blob into the existing entry.
                            NetworkObject.Update(new NetworkObject(packet.Payload));
                        }
                        break;
                    case TransportPacketType.Rpc:
                        RpcControl.InvokeRpc(new RpcPacket(packet.Payload));
                        break;
                    case TransportPacketType.Input:
                        {
                            var nPlayer = NetworkPlayer.GetPlayer(packet.ClientEndpoint);
                            if (nPlayer != null)
                            {
                                // Input from an endpoint with no player is dropped.
                                nPlayer.Update(new NetworkInput(packet.Payload));
                            }
                        }
                        break;
                    case TransportPacketType.Resource:
                        {
                            var res = new NetworkStringResourcePacket(packet.Payload);
                            // Only requests for a string's content are answered. The reply is
                            // scheduled rather than sent, so it leaves with the next send pass.
                            if (res.ResourceType == ResourcePacketType.EmptyContent)
                            {
                                var net = NetworkStringTable.GetString(new NetworkStringEmptyContentPacket(res.Payload).ResourceId);                                
                                SchedulePacket(new NetworkStringContentPacket(net.Id, net.Value));                                
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Broadcasts every object's full blob on each pass. A Destroyed object is sent once more
        /// and then removed, so clients receive its final state before the server forgets it.
        /// </summary>
        private static void serverSend()
        {                        
            foreach (var nbObj in NetworkObject.NetworkObjects)
            {
                m_transportConnection.SendPacket(new TransportPacket(TransportPacketType.Object, nbObj.Blob.Buffer));
                if (nbObj.ObjectState == NetworkObjectState.Destroyed)
                    NetworkObject.RemoveObject(nbObj);
            }

            // After more than three seconds, the string table index is resent and the watch is
            // reset.
            if(m_indexWatch.ElapsedSeconds > 3)
            {
                m_transportConnection.SendPacket(new NetworkStringTableIndexPacket(NetworkStringTable.ResourceIndex));
                m_indexWatch.Reset();
            }

            commonSend();
        }

        private static void clientIteration()
        {
            clientReceive();
            clientSend();
        }

        /// <summary>
        /// Sends an Empty sync packet at the start of each pass, before draining. The server
        /// ignores it beyond accepting it.
        /// </summary>
        private static void clientReceive()
        {
            m_transportConnection.SendPacket(new SyncPacket(SyncPacketType.Empty));
            while (m_transportConnection.HasPacketIncoming)
            {
                var packet = m_transportConnection.ReceivePacket();
                switch (packet.TypeCode)
                {
                    case TransportPacketType.Sync:
                        {
                            SyncPacket syncPacket = new SyncPacket(packet.Payload);
                            switch (syncPacket.SyncType)
                            {
                                case SyncPacketType.PlayerSync:
                                    PlayerSync.InvokePlayerSync(new SyncPlayer(syncPacket.Payload));
                                    break;
                                // ThatIs replies set the type of each listed object that exists
                                // locally, and unknown ids are skipped.
                                case SyncPacketType.ThatIs:
                                    var thatIs = new SyncThatIs(syncPacket.Payload);
                                    NetworkObject.UpdateState(thatIs.ThatIs);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case TransportPacketType.Object:
                        {
                            NetworkObject.Update(new NetworkObject(packet.Payload));
                        }
                        break;
                    case TransportPacketType.Rpc:
                        RpcControl.InvokeRpc(new RpcPacket(packet.Payload));
                        break;
                    case TransportPacketType.Resource:
                        {                            
                            var res = new NetworkStringResourcePacket(packet.Payload);
                            
                            // The same payload is parsed twice: first to learn the resource kind,
                            // then as either an index packet or a content packet.
                            if(res.ResourceType == ResourcePacketType.Index)
                            {
                                var tableIndex = new NetworkStringTableIndexPacket(packet.Payload);
                                NetworkStringTable.UpdateTabeIndex(tableIndex.TableIndex);
                            }
                            else
                            {
                                var resPacket = new NetworkStringContentPacket(packet.Payload);
                                NetworkStringTable.UpdateTable(resPacket.ResourceId, resPacket.ResourceValue);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        
        /// <summary>
        /// Asks the server about objects whose type is still Unknown or that have gone more than
        /// 0.3 s without an update. Reading UnkownObjectIds resets those objects' timers, so each
        /// one is asked about again only after another 0.3 s without updates.
        /// </summary>
        private static void clientSend()
        {
            var objs = NetworkObject.UnkownObjectIds;
            if (objs.Length > 0)
                m_transportConnection.SendPacket(new SyncWhatIs(objs));

            commonSend();
        }
    }
}
