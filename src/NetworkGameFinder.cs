/*
 * Finds servers by listening for UDP hello packets on port 1101 and keeping one NetworkGame per
 * server endpoint. Start opens the connection and runs searchLoop through a Loop every 5000 ms.
 * Each run drains all pending packets, adding or replacing entries, and then removes entries
 * created more than 10 seconds earlier. Every access to the dictionary locks it, because the loop
 * and the callers of FoundGames share it. Stop halts the loop, closes the transport and clears the
 * connection, so IsRunning turns false.
 */
using UnityEngine;
using System.Collections.Generic;
using BraroTor.Networking;
using System.Net;
using BraroTor.Threading;
using System.Linq;
using System;

/// <summary>
/// Holds the data of one hello packet. Its watch starts at construction, so the age measured by
/// IsOld counts from when that packet was handled.
/// </summary>
public class NetworkGame {
    private string m_gameName;
    private string m_gameAddress;
    private IPEndPoint m_broadcastEndpoint;
    private BraroTor.Watch m_watch = new BraroTor.Watch();

    public NetworkGame(SyncHello packet) {
        m_gameName = packet.ServerName;
        m_gameAddress = packet.ServerEndpoint.Address.ToString();
        m_broadcastEndpoint = packet.ServerEndpoint;
        m_watch.Start();
    }

    public bool IsOld {
        get {
            return m_watch.ElapsedSeconds > 10;
        }
    }

    public string GameName {
        get {
            return m_gameName;
        }
    }

    public string GameAddress {
        get {
            return m_gameAddress;
        }
    }

    public IPEndPoint BroadcastEndpoint {
        get {
            return m_broadcastEndpoint;
        }
    }
}
/// <summary>
/// Client can use this to find servers via broadcast.
/// </summary>
public class NetworkGameFinder {
    private Loop m_loop;
    private TransportConnection m_searchConnection;

    private Dictionary<IPEndPoint, NetworkGame> m_foundGames = new Dictionary<IPEndPoint, NetworkGame>();


    #region On Search Loop
    private void searchLoop()
    {
        while(m_searchConnection.HasPacketIncoming) {
            TransportPacket packet = m_searchConnection.ReceivePacket();
            if(packet.TypeCode == TransportPacketType.Sync) {
                SyncPacket syncPacket = new SyncPacket(packet.Payload);
                if(syncPacket.SyncType == SyncPacketType.HelloSync) {
                    SyncHello hello = new SyncHello(packet.Payload);
                    lock(m_foundGames) {
                        if(m_foundGames.ContainsKey(hello.ServerEndpoint)) {
                            // A new packet replaces the entry instead of updating it, which resets
                            // the entry's age to zero.
                            m_foundGames[hello.ServerEndpoint] = new NetworkGame(hello);
                        } else {
                            m_foundGames.Add(hello.ServerEndpoint, new NetworkGame(hello));
                        }
                    }
                }
            }
        }
        // This iterates the array copy returned by FoundGames, so removing entries from
        // m_foundGames inside the loop does not disturb the enumeration.
        foreach(NetworkGame game in FoundGames) {
            if (game.IsOld) { 
               lock(m_foundGames) {
                   m_foundGames.Remove(game.BroadcastEndpoint);
               }
            }
        }
    }
    #endregion

    public bool IsRunning {
        get {
            return m_searchConnection != null;
        }
    }

    public bool Start() {
        try {
            m_searchConnection = new TransportConnection(new UdpTransportLayer(1101));
        } catch {
            return false;
        }
        m_loop = new Loop(searchLoop);
        // The loop runs searchLoop every 5000 ms, so stale games are pruned on each of its runs.
        m_loop.IterationInterval = 5000;
        m_loop.Start();
        return true;
    }

    public void Stop() {
        if (m_loop != null) {
            m_loop.Stop();
        }
        if (m_searchConnection != null) {
            m_searchConnection.TransportLayer.Close();
            m_searchConnection = null;
        }
    }

    public NetworkGame[] FoundGames {
        get {
            lock(m_foundGames) {
                return m_foundGames.Values.ToArray();
            }
        }
    }

}
