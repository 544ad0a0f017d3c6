using System.Linq;
using System.Net;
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
            var broadcaster = new GameObject("Server").AddComponent<NetworkGameBroadcaster>();
            broadcaster.BroadcastAddress = "127.0.0.1";
            NetworkLoop.StartServer(new TransportConnection(new UdpTransportBroadcaster(0)));
            try
            {
                var menu = GameObject.Find("MainMenu");
                World.Frames();
                menu.SendMessage("ToggleServerPanel");
                Assert.True(World.RunUntil(() =>
                {
                    menu.SendMessage("UpdateServerList");
                    return GameObject.Find("ServerList").GetComponentsInChildren<Text>().Any(t => t.text == "Orbit");
                }, 10));

                var entry = GameObject.Find("ServerText(Clone)").GetComponent<ServerGame>();
                Assert.Equal(Dns.GetHostAddresses(Dns.GetHostName())[0].ToString(), entry.Game.GameAddress);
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
