/*
 * Tests the networking layer directly, without a scene, plus two client flows that need one.
 * Helpers read the port the OS chose for a layer bound to port 0 and poll a connection for a
 * wanted packet. A third helper builds the smallest object blob: a 4-byte id, a type byte and a
 * state byte. The tests round-trip every packet kind over loopback UDP and check TCP framing,
 * reply routing and drop detection. They also cover client-side object events and the string-table
 * request and answer. The last test checks that a chat RPC shows up only when a frame runs.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using BraroTor;
using BraroTor.Networking;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class NetworkTests
    {
        /// <summary>
        /// Only useful after binding to port 0, where the OS picks the port and this reads it back.
        /// </summary>
        static int portOf(UdpTransportLayer layer)
        {
            return ((IPEndPoint)layer.UdpConnection.Client.LocalEndPoint).Port;
        }

        /// <summary>
        /// Polls for up to 5 seconds and sleeps 5 ms whenever nothing is queued. Packets the
        /// predicate rejects are taken off the queue and lost, so filtering callers give up every
        /// other packet. It throws TimeoutException if no wanted packet comes.
        /// </summary>
        static TransportPacket receive(TransportConnection connection, Func<TransportPacket, bool> wanted)
        {
            var until = DateTime.UtcNow.AddSeconds(5);
            while (DateTime.UtcNow < until)
            {
                if (!connection.HasPacketIncoming)
                {
                    Thread.Sleep(5);
                    continue;
                }
                var packet = connection.ReceivePacket();
                if (wanted(packet))
                    return packet;
            }
            throw new TimeoutException("no packet came");
        }

        static NetworkObject received(int id, SyncThatIsType type, NetworkObjectState state)
        {
            var blob = new BinaryBlob();
            blob.BlobWriter.Write(id);
            blob.BlobWriter.Write((byte)type);
            blob.BlobWriter.Write((byte)state);
            // Wraps the written buffer in a new BinaryBlob so the NetworkObject constructor reads
            // it from the start.
            return new NetworkObject(new BinaryBlob(blob.Buffer));
        }

        [Fact]
        public void PacketsCrossUdpWithTheirContent()
        {
            // The receiver binds to port 0; the sender gets no local port, only a RemoteEndpoint
            // aimed at the receiver's chosen port.
            var inbound = new UdpTransportLayer(0);
            var to = new TransportConnection(inbound);
            var from = new TransportConnection(new UdpTransportLayer
            {
                RemoteEndpoint = new IPEndPoint(IPAddress.Loopback, portOf(inbound))
            });
            // Sends one packet and returns the first one that arrives, so each check sees the
            // packet it just sent.
            Func<TransportPacket, TransportPacket> roundTrip = packet =>
            {
                from.SendPacket(packet);
                return receive(to, p => true);
            };
            try
            {
                var joinPacket = roundTrip(new SyncJoin("Ada"));
                Assert.Equal(TransportPacketType.Sync, joinPacket.TypeCode);
                // The transport payload is parsed again as SyncJoin to reach its sync type and
                // player name.
                var join = new SyncJoin(joinPacket.Payload);
                Assert.Equal(SyncPacketType.JoinSync, join.SyncType);
                Assert.Equal("Ada", join.PlayerName);

                Assert.Equal(new[] { 3, 7 }, new SyncWhatIs(roundTrip(new SyncWhatIs(new[] { 3, 7 })).Payload).WhatIs);
                var thatIs = new SyncThatIs(roundTrip(new SyncThatIs(new[]
                {
                    new KeyValuePair<int, SyncThatIsType>(3, SyncThatIsType.Player),
                    new KeyValuePair<int, SyncThatIsType>(7, SyncThatIsType.DoesNotExist)
                })).Payload).ThatIs;
                Assert.Equal(new[] { 3, 7 }, Array.ConvertAll(thatIs, p => p.Key));
                Assert.Equal(new[] { SyncThatIsType.Player, SyncThatIsType.DoesNotExist }, Array.ConvertAll(thatIs, p => p.Value));

                var input = new NetworkInput(roundTrip(new NetworkInput
                {
                    MousePosition = new Vector2(1.5f, -2f),
                    Axis = new[] { new NetworkAxis((short)AxisCode.Vertical0, 1f), new NetworkAxis((short)AxisCode.Action0, 0.5f) }
                }).Payload);
                Assert.Equal(new Vector2(1.5f, -2f), input.MousePosition);
                // 5 and 0 are the short values of Vertical0 and Action0 as sent.
                Assert.Equal(new short[] { 5, 0 }, Array.ConvertAll(input.Axis, a => a.Axis));
                Assert.Equal(new[] { 1f, 0.5f }, Array.ConvertAll(input.Axis, a => a.AxisValue));

                var content = new NetworkStringContentPacket(roundTrip(new NetworkStringContentPacket(42, "Drone123")).Payload);
                Assert.Equal(ResourcePacketType.Content, content.ResourceType);
                Assert.Equal(42, content.ResourceId);
                Assert.Equal("Drone123", content.ResourceValue);

                // An explosion crosses in the layout its blob is built with: duration at 6, magnitude at 10.
                var boom = new NetworkExplosion { Duration = 2f, Magnitude = 3 };
                NetworkObject.RemoveObject(boom);
                var crossed = roundTrip(new TransportPacket(TransportPacketType.Object, boom.Blob.Buffer)).Payload;
                // 14 bytes is the 6-byte object header plus a 4-byte float duration and a 4-byte
                // int magnitude.
                Assert.Equal(14, crossed.Size);
                Assert.Equal(2f, crossed.ReadFloat(6));
                Assert.Equal(3, crossed.ReadInt(10));
            }
            finally
            {
                to.Close();
                from.Close();
            }
        }

        [Fact]
        public void TcpPacketsArriveOneByOneRepliesReachTheSenderAndALostClientIsDropped()
        {
            // Uses fixed port 1100 for both ends, so nothing else on the machine may hold it.
            var broadcaster = new TcpTransportBroadcaster(1100);
            var server = new TransportConnection(broadcaster);
            var clientLayer = new TcpConnectionLayer(new IPEndPoint(IPAddress.Loopback, 1100));
            var client = new TransportConnection(clientLayer);
            IPEndPoint dropped = null;
            broadcaster.OnDropConnection += endpoint => dropped = endpoint;
            try
            {
                // Two sends in a row check that the stream is split back into two packets rather
                // than merged into one.
                client.SendPacket(new SyncJoin("Ada"));
                client.SendPacket(new SyncJoin("Bob"));
                var first = receive(server, p => true);
                Assert.Equal("Ada", new SyncJoin(first.Payload).PlayerName);
                Assert.Equal("Bob", new SyncJoin(receive(server, p => true).Payload).PlayerName);

                // Setting ClientEndpoint to the endpoint the first packet came from routes this
                // reply to that client.
                server.SendPacket(new SyncJoin("Cy") { ClientEndpoint = first.ClientEndpoint });
                Assert.Equal("Cy", new SyncJoin(receive(client, p => true).Payload).PlayerName);

                // The server notices the lost client only while sending, so the loop keeps sending
                // Empty packets until OnDropConnection fires or 5000 ms pass.
                clientLayer.Close();
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    server.SendPacket(new SyncPacket(SyncPacketType.Empty));
                    return dropped != null;
                }, 5000));
                Assert.Equal(first.ClientEndpoint, dropped);
            }
            finally
            {
                broadcaster.Close();
                clientLayer.Close();
            }
        }

        [Fact]
        public void ClientAddsDiscoversAndDestroysObjects()
        {
            World.Load();
            // With IsServer false, Update handles the blob as state received by a client.
            NetworkObject.IsServer = false;
            var discovered = new List<SyncThatIsType>();
            var destroyed = new List<int>();
            // Filters on the id so events from other objects alive in the world are not counted.
            NetworkObject.ThatIsTypeDiscoveredAction onDiscovered = (o, type) => { if (o.ObjectId == 900001) discovered.Add(type); };
            NetworkObject.DestroyedAction onDestroyed = o => destroyed.Add(o.ObjectId);
            NetworkObject.OnTypeDiscoveredEvent += onDiscovered;
            NetworkObject.OnDestroyedEvent += onDestroyed;
            try
            {
                // Update registers the object at once, but the discovered event fires only once a
                // frame has run.
                NetworkObject.Update(received(900001, SyncThatIsType.SceneObject, NetworkObjectState.Exist));
                Assert.NotNull(NetworkObject.GetNetworkObject(900001));
                Assert.Empty(discovered);
                World.Frames();
                Assert.Equal(new[] { SyncThatIsType.SceneObject }, discovered);

                // A Destroyed state removes the object at once; the destroyed event again waits
                // for a frame.
                NetworkObject.Update(received(900001, SyncThatIsType.SceneObject, NetworkObjectState.Destroyed));
                Assert.Null(NetworkObject.GetNetworkObject(900001));
                World.Frames();
                Assert.Contains(900001, destroyed);
            }
            finally
            {
                // The events are static, so the handlers must be removed or they keep collecting
                // in later tests.
                NetworkObject.OnTypeDiscoveredEvent -= onDiscovered;
                NetworkObject.OnDestroyedEvent -= onDestroyed;
            }
        }

        [Fact]
        public void ClientAsksForUnknownStringsAndStoresTheirContent()
        {
            World.Load();
            NetworkObject.IsServer = false;
            var serverLayer = new UdpTransportLayer(0);
            var server = new TransportConnection(serverLayer);
            NetworkLoop.StartClient(new TransportConnection(new UdpTransportLayer
            {
                RemoteEndpoint = new IPEndPoint(IPAddress.Loopback, portOf(serverLayer))
            }));
            try
            {
                // The server layer has no remote endpoint, so the client's first packet supplies
                // the address for every reply.
                IPEndPoint client = receive(server, p => true).ClientEndpoint;
                // Announces id 4242, which the client has no string for, and this makes the client
                // ask for it.
                server.SendPacket(new NetworkStringTableIndexPacket(new[] { 4242 }) { ClientEndpoint = client });

                // Skips the client's other traffic until its Resource request comes.
                var request = receive(server, p => p.TypeCode == TransportPacketType.Resource);
                // Reads the generic resource header first, then parses the same payload again as
                // EmptyContent to get the id asked for.
                Assert.Equal(ResourcePacketType.EmptyContent, new NetworkStringResourcePacket(request.Payload).ResourceType);
                Assert.Equal(4242, new NetworkStringEmptyContentPacket(request.Payload).ResourceId);

                server.SendPacket(new NetworkStringContentPacket(4242, "Zed") { ClientEndpoint = client });
                Assert.True(World.RunUntil(() => NetworkStringTable.GetString(4242).Value == "Zed"));
            }
            finally
            {
                NetworkLoop.Stop();
                server.Close();
            }
        }

        [Fact]
        public void ServerChatLineShowsInTheClientsChatOnTheMainThread()
        {
            Host.Layout.RegisterAll();
            // Scene 1 connects as a client to the Host value, so Host is set before the scene
            // loads and the fake server listens on 1100.
            var server = new TransportConnection(new UdpTransportLayer(1100));
            AppValues.SetValue("Host", "127.0.0.1");
            try
            {
                EngineHost.LoadScene(1);
                World.Frames();
                // The RPC payload carries the method name, then its argument.
                var packet = new RpcPacket { RpcUID = ChatRpc.UID };
                packet.Payload.Strings.WriteString("PrintSystem");
                packet.Payload.Strings.WriteString("Comet joined");
                // Waits for the client's Sync traffic to learn where to send the RPC.
                packet.ClientEndpoint = receive(server, p => p.TypeCode == TransportPacketType.Sync).ClientEndpoint;
                server.SendPacket(packet);

                var chat = Chat.GetInstance().GetComponent<UnityEngine.UI.Text>();
                // The client's loop takes the packet in meanwhile; the line waits for a frame.
                Thread.Sleep(300);
                // The line must still be missing here, which shows the network thread does not
                // write to the UI itself.
                Assert.DoesNotContain("Comet joined", chat.text);
                Assert.True(World.RunUntil(() => chat.text.Contains("Comet joined")));
            }
            finally
            {
                NetworkLoop.Stop();
                server.Close();
                AppValues.SetValue("Host", "");
                World.Load();
            }
        }
    }
}
