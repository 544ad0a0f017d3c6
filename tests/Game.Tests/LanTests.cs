/*
 * Checks LAN discovery from the main menu through to joining. A server broadcasts on loopback, and
 * a polling helper keeps refreshing the server list until the entry "Orbit" appears. The entry
 * must then vanish when the broadcaster is destroyed and return when one is added again. Clicking
 * the entry must create the Network object and store the entry's address as Host. The finally
 * block stops the loop and clears the server flag and Host before reloading the world, because
 * these are shared statics.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BraroTor;
using BraroTor.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class LanTests
    {
        [Fact]
        public void MenuFindsABroadcastGameAndItsEntryJoinsIt()
        {
            Host.Layout.RegisterAll();
            AppValues.SetValue("GameName", "Orbit");
            EngineHost.LoadScene(0);
            var server = new GameObject("Server");
            server.AddComponent<NetworkGameBroadcaster>().BroadcastAddress = "127.0.0.1";
            NetworkLoop.StartServer(new TransportConnection(new UdpTransportBroadcaster(0)));
            try
            {
                var menu = GameObject.Find("MainMenu");
                World.Frames();
                menu.SendMessage("ToggleServerPanel");
                // Re-requests the list on every step and compares whether a Text reading "Orbit"
                // exists with the wanted state. RunUntil gets a limit of 20, and its result says
                // whether that state was reached.
                System.Func<bool, bool> listed = shown => World.RunUntil(() =>
                {
                    menu.SendMessage("UpdateServerList");
                    return GameObject.Find("ServerList").GetComponentsInChildren<Text>().Any(t => t.text == "Orbit") == shown;
                }, 20);
                Assert.True(listed(true));

                // A game that stops broadcasting leaves the list; broadcasting again brings it back.
                UnityEngine.Object.Destroy(server.GetComponent<NetworkGameBroadcaster>());
                Assert.True(listed(false));
                server.AddComponent<NetworkGameBroadcaster>().BroadcastAddress = "127.0.0.1";
                Assert.True(listed(true));

                var entry = GameObject.Find("ServerText(Clone)").GetComponent<ServerGame>();
                var own = Dns.GetHostAddresses(Dns.GetHostName()).Where(a => a.AddressFamily == AddressFamily.InterNetwork);
                // OrderBy(IsLoopback) sorts false before true, so the entry is expected to carry
                // the machine's first non-loopback IPv4 address. A loopback address is expected
                // only when the machine has no other.
                Assert.Equal(own.OrderBy(IPAddress.IsLoopback).First().ToString(), entry.Game.GameAddress);
                entry.SendMessage("OnClick");
                World.Frames();
                Assert.NotNull(GameObject.Find("Network"));
                Assert.Equal(entry.Game.GameAddress, AppValues.GetValue("Host"));
            }
            finally
            {
                NetworkLoop.Stop();
                NetworkObject.IsServer = false;
                AppValues.SetValue("Host", "");
                World.Load();
            }
        }
    }
}
