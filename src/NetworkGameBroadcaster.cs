using UnityEngine;
using BraroTor.Networking;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using BraroTor;

/// <summary>
/// Server uses this component to broadcast it's presence via UDP.
/// </summary>
public class NetworkGameBroadcaster : MonoBehaviour {
    public float BroadcastInterval = 0.5f;
    public int BroadcastPort = 1101;
    public string ServerName = "This is a default game name.";
    public string BroadcastAddress = "255.255.255.255";

    private void Start() {
        if(AppValues.GetValue("GameName") != string.Empty) {
            ServerName = AppValues.GetValue("GameName");
        }
        // The first broadcast goes out after 1 second, then every BroadcastInterval seconds, 0.5
        // by default.
        InvokeRepeating("broadcast", 1, BroadcastInterval);
    }

    private void broadcast() {
        SyncHello hello = new SyncHello(this.ServerName) {
            ClientEndpoint = new IPEndPoint(IPAddress.Parse(BroadcastAddress), BroadcastPort),
            // The first IPv4 address of this host that is not loopback, else its first IPv4 one.
            ServerEndpoint = new IPEndPoint(Dns.GetHostAddresses(Dns.GetHostName())
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork).OrderBy(IPAddress.IsLoopback).First(), 1100)
        };
        NetworkLoop.SchedulePacket(hello);
    }


}
