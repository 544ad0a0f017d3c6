/*
 * Every test gets a fresh hosted game: the host player is named "Hosty", World.Host starts the
 * server, and a raw UDP client sends a join to port 1100. The constructor waits until the host
 * registers a NetworkPlayer for that client's loopback endpoint and keeps it as the pilot. Dispose
 * closes the client and stops hosting. The tests check what the host sends to a new player and
 * that the pilot's input moves its ship on the server. The last one checks that a client that
 * falls silent is removed with its ship and score line.
 */
using System;
using System.Net;
using BraroTor;
using BraroTor.Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A raw UDP client on the far side of the host's game scene.</summary>
    [Collection("Game")]
    public class RemoteTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so this static counter keeps each pilot's
        /// name distinct.
        /// </summary>
        static int s_count;
        readonly TransportConnection m_client;
        NetworkPlayer m_pilot;

        public RemoteTests()
        {
            AppValues.SetValue("PlayerName", "Hosty");
            World.Host();
            var layer = new UdpTransportLayer { RemoteEndpoint = new IPEndPoint(IPAddress.Loopback, 1100) };
            m_client = new TransportConnection(layer);
            m_client.SendPacket(new SyncJoin("Pilot" + ++s_count));
            // The host sees this client as loopback plus the client's own local port, so the same
            // endpoint finds its player.
            var endpoint = new IPEndPoint(IPAddress.Loopback, ((IPEndPoint)layer.UdpConnection.Client.LocalEndPoint).Port);
            Assert.True(World.RunUntil(() => (m_pilot = NetworkPlayer.GetPlayer(endpoint)) != null));
        }

        public void Dispose()
        {
            m_client.Close();
            World.StopHost();
        }

        void send(AxisCode axis)
        {
            // Sends one axis at full value 1 and nothing else.
            m_client.SendPacket(new NetworkInput { Axis = new[] { new NetworkAxis((short)axis, 1f) } });
        }

        [Fact]
        public void HostAcceptsAJoinAndSendsTheShipAndTheChatLine()
        {
            Assert.True(NetworkObject.IsServer);
            string joined = m_pilot.PlayerName + " joined";
            bool sawShip = false, sawChat = false;
            Assert.True(World.RunUntil(() =>
            {
                // Drains everything queued on each step; the flags build up with |= so the ship
                // and the chat line may arrive in different steps.
                while (m_client.HasPacketIncoming)
                {
                    var packet = m_client.ReceivePacket();
                    if (packet.TypeCode == TransportPacketType.Object)
                    {
                        var nObject = new NetworkObject(packet.Payload);
                        sawShip |= nObject.ObjectId == m_pilot.PlayerId && nObject.ThatIsType == SyncThatIsType.Player;
                    }
                    else if (packet.TypeCode == TransportPacketType.Rpc)
                    {
                        var rpc = new RpcPacket(packet.Payload);
                        // Strings[1] holds the chat text, and Strings[0] the method name.
                        sawChat |= rpc.Method == "PrintSystem" && rpc.Payload.Strings[1].Contains(joined);
                    }
                }
                return sawShip && sawChat;
            }));
            Assert.Contains(joined, Chat.GetInstance().GetComponent<Text>().text);
        }

        [Fact]
        public void ClientInputThrustsAndTurnsItsShipOnTheServer()
        {
            var ship = m_pilot.UnityPlayerObject.transform;
            send(AxisCode.Vertical0);
            // Waits until the host has applied the input before measuring, so the 60 frames are
            // all under thrust.
            Assert.True(World.RunUntil(() => m_pilot.GetAxis(AxisCode.Vertical0) == 1f));
            var start = ship.position;
            World.Frames(60);
            Assert.True(ship.position.y > start.y + 3);

            send(AxisCode.Horizontal0);
            Assert.True(World.RunUntil(() => m_pilot.GetAxis(AxisCode.Horizontal0) == 1f));
            World.Frames(30);
            // Turning tilts the ship's up vector, giving it a positive x part above 0.1.
            Assert.True(ship.up.x > 0.1f);
        }

        [Fact]
        public void ASilentClientIsDroppedWithItsShipAndScoreLine()
        {
            var ship = m_pilot.UnityPlayerObject;
            var board = GameObject.Find("Scoreboard").GetComponent<Text>();
            // A client's loop sends every iteration; this one sends a little, then falls silent.
            Assert.True(World.RunUntil(() =>
            {
                m_client.SendPacket(new SyncPacket(SyncPacketType.Empty));
                return board.text.Contains(m_pilot.PlayerName);
            }));

            // Once the sends stop, the host drops the player after some time.
            Assert.True(World.RunUntil(() => !Player.Players.Contains(m_pilot)));
            World.Frames(2);
            // Two frames let the ship's destruction take effect; Unity's == null is true for a
            // destroyed object.
            Assert.True(ship == null);
            Assert.DoesNotContain(m_pilot.PlayerName, board.text);
            Assert.Contains("Hosty", board.text);
        }
    }
}
