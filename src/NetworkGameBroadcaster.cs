using UnityEngine;
using BraroTor.Networking;
using System.Net;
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
            ServerEndpoint = new IPEndPoint(Dns.GetHostAddresses(Dns.GetHostName())[0], 1100)
        };
        NetworkLoop.SchedulePacket(hello);
    }


}
