using System;
using System.Linq;
using System.Net;
using BraroTor;
using BraroTor.Networking;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void HostAcceptsAJoinAndSendsTheShipAndTheChatLine()
        {
            Host.Layout.RegisterAll();
            AppValues.SetValue("Host", "");
            AppValues.SetValue("PlayerName", "Hosty");
            EngineHost.LoadScene(1);
            World.Frames();
            Assert.True(NetworkObject.IsServer);

            var client = new TransportConnection(new UdpTransportLayer
            {
                RemoteEndpoint = new IPEndPoint(IPAddress.Loopback, 1100)
            });
            try
            {
                client.SendPacket(new SyncJoin("Tester"));
                NetworkPlayer tester = null;
                Assert.True(World.RunUntil(() =>
                    (tester = NetworkPlayer.NetworkPlayers.FirstOrDefault(p => p.PlayerName == "Tester")) != null));

                bool sawShip = false, sawChat = false;
                Assert.True(World.RunUntil(() =>
                {
                    while (client.HasPacketIncoming)
                    {
                        var packet = client.ReceivePacket();
                        if (packet.TypeCode == TransportPacketType.Object)
                        {
                            var nObject = new NetworkObject(packet.Payload);
                            sawShip |= nObject.ObjectId == tester.PlayerId && nObject.ThatIsType == SyncThatIsType.Player;
                        }
                        else if (packet.TypeCode == TransportPacketType.Rpc)
                        {
                            var rpc = new RpcPacket(packet.Payload);
                            sawChat |= rpc.Method == "PrintSystem" && rpc.Payload.Strings[1].Contains("Tester joined");
                        }
                    }
                    return sawShip && sawChat;
                }));
                Assert.Contains("Tester joined", Chat.GetInstance().GetComponent<UnityEngine.UI.Text>().text);
            }
            finally
            {
                client.Close();
                NetworkLoop.Stop();
                NetworkObject.IsServer = false;
            }
        }

        [Fact]
        public void ServerPanelFollowsTheFinderAndHostAfterAJoinHosts()
        {
            Host.Layout.RegisterAll();
            try
            {
                EngineHost.LoadScene(0);
                World.Frames();
                var menu = GameObject.Find("MainMenu");
                var panel = GameObject.Find("ServerMenuPanel");
                menu.SendMessage("ToggleServerPanel");
                Assert.True(panel.activeSelf);
                Assert.NotNull(GameObject.Find("SearchingForGamesText"));
                menu.SendMessage("ToggleHostGamePanel");
                Assert.False(panel.activeSelf);
                Assert.Null(GameObject.Find("SearchingForGamesText"));

                menu.SendMessage("OnJoinGameButtonClick");
                World.Frames(2);
                GameObject.Find("InGameMenu").SendMessage("OnMainMenuClick");
                World.Frames(2);
                GameObject.Find("MainMenu").SendMessage("OnGameNameChange", "Arena");
                GameObject.Find("MainMenu").SendMessage("OnHostGameButtonClick");
                World.Frames(2);
                Assert.True(NetworkObject.IsServer);
                Assert.Equal("", AppValues.GetValue("Host"));
                Assert.Equal("Arena", AppValues.GetValue("GameName"));
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<PlayerObject>());
            }
            finally
            {
                if (NetworkLoop.IsRunning)
                    NetworkLoop.Stop();
                NetworkObject.IsServer = false;
                AppValues.SetValue("Host", "");
                World.Load();
            }
        }
    }
}
