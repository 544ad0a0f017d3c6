/*
 * Frames TransportPackets over an ITransportLayer: each frame is a 4-byte type code, a 4-byte
 * payload length, then the payload. Sending uses a directed or a default send depending on whether
 * the packet has a client endpoint. Receiving stamps the packet with the endpoint the layer
 * reports.
 */
using System;
using System.Net;
using System.IO;

using UnityEngine;

namespace BraroTor.Networking
{
    public class TransportConnection
    {
        ITransportLayer m_transportLayer;

        public TransportConnection(ITransportLayer transportLayer)
        {
            m_transportLayer = transportLayer;
        }

        public bool HasPacketIncoming
        {
            // With TcpTransportBroadcaster this also accepts a pending client, because its
            // GetInputSize calls Listen.
            get { return m_transportLayer.GetInputSize() > 0; }
        }

        public ITransportLayer TransportLayer
        {
            get { return m_transportLayer; }
        }

        public TransportPacket ReceivePacket()
        {
            var endpoint = new IPEndPoint(IPAddress.Any, 0);
            var packetStream = new BinaryReader(new MemoryStream(m_transportLayer.Receive(ref endpoint)));
            int packetTransportId = packetStream.ReadInt32();
            int packetPayloadSize = packetStream.ReadInt32();
            // The read is clamped to the bytes actually present. For example, a frame declaring
            // 100 payload bytes but carrying 60 gives 60 bytes plus the logged error.
            long remaining = packetStream.BaseStream.Length - packetStream.BaseStream.Position;
            byte[] packetPayload = packetStream.ReadBytes(
                (int)Math.Max(0L, Math.Min(packetPayloadSize, remaining)));


            if(packetPayload.Length != packetPayloadSize)
            {
                Debug.LogError("payload.length != payloadSize: Networking broken.");
            }

            packetStream.Close();
            return new TransportPacket((TransportPacketType)packetTransportId, packetPayload)
            {
                ClientEndpoint = endpoint
            };
        }

        public void SendPacket(TransportPacket packet)
        {
            var packetStream = new MemoryStream();
            var binWriter = new BinaryWriter(packetStream);
            binWriter.Write((int)packet.TypeCode);
            binWriter.Write(packet.Payload.Buffer.Length);
            binWriter.Write(packet.Payload.Buffer);
            packetStream.Position = 0;

            // Without an endpoint the layer's Send is used, which on the broadcaster layers sends
            // to every client.
            if(packet.ClientEndpoint != null)
            {
                m_transportLayer.SendTo(packetStream.ToArray(), packet.ClientEndpoint);
            } else
            {
                m_transportLayer.Send(packetStream.ToArray());
            }
            packetStream.Close();
        }

        public void Close()
        {
            m_transportLayer.Close();
        }
    }
}
