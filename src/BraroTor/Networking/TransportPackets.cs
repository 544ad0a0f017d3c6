/*
 * Packet types carried by TransportConnection. A TransportPacket pairs a type code with a
 * BinaryBlob payload, an optional client endpoint and an age watch started when the packet is
 * created. NetworkInput lays out a mouse position and a list of axis-code and value pairs.
 */
using System;
using System.Net;

namespace BraroTor.Networking
{
    public class NetworkAxis
    {
        short m_axis;
        float m_axisVal;

        public NetworkAxis(short axis, float axisVal)
        {
            m_axis = axis;
            m_axisVal = axisVal;
        }

        public short Axis
        {
            get { return m_axis; }
        }

        public float AxisValue
        {
            get { return m_axisVal; }
        }
    }

    public class NetworkInput : TransportPacket
    {
        public NetworkInput() :
            base(TransportPacketType.Input, new BinaryBlob())
        {
            // \/ PLAYER INPUT \/
            // ( X, Y ) -8
            Payload.BlobWriter.Write((Single)(0));
            // Layout: mouse X and Y as floats at 0 and 4, an axis count short at 8, then 6-byte
            // entries from 10, each a short axis code and a float value.
            Payload.BlobWriter.Write((Single)(0));

            // Axes
            Payload.BlobWriter.Write((Int16)(0));
        }

        public NetworkInput(BinaryBlob blob) :
            base(TransportPacketType.Input, blob)
        { }

        public NetworkAxis[] Axis
        {
            get
            {
                // Counts only whole entries present. For example, a 22-byte payload claiming 5
                // axes gives min(5, (22-10)/6) = 2, and a negative count gives 0.
                int count = Payload.Buffer.Length < 10 ? 0 :
                    Math.Max(0, Math.Min(Payload.ReadShort(8), (Payload.Buffer.Length - 10) / 6));
                NetworkAxis[] axes =
                       new NetworkAxis[count];
                for(int i = 0; i < axes.Length; i++)
                {
                    Int16 axis = Payload.ReadShort(10 + (i * 6));
                    Single axisVal = Payload.ReadFloat(10 + (i * 6) + 2);

                    axes[i] = new NetworkAxis(axis, axisVal);
                }
                return axes;
            }
            set
            {
                // Writes the count and entries in place; when there are fewer axes than before,
                // the new count hides the leftover bytes.
                Payload.WriteShort(8, (short)value.Length);
                for(int i = 0; i < value.Length; i++)
                {
                    Payload.WriteShort(10 + (i * 6), value[i].Axis);
                    Payload.WriteFloat(10 + (i * 6) + 2, value[i].AxisValue);
                }
            }
        }

        public UnityEngine.Vector2 MousePosition 
        {
            get { return new UnityEngine.Vector2(Payload.ReadFloat(0), Payload.ReadFloat(4)); }
            set { Payload.WriteVector2(0, value); }
        }
    }

	public class TransportPacket
	{
		TransportPacketType m_typeCode;
		/// <summary>
		/// Null unless set. TransportConnection sends to it when present and fills it on receive.
		/// </summary>
		IPEndPoint m_clientEndpoint;

		BinaryBlob m_payload;

		public TransportPacket(TransportPacketType type, Byte[] payload) :
			this(type, new BinaryBlob(payload))
		{ }

        Watch m_packetAge = new Watch();
		public TransportPacket(TransportPacketType type, BinaryBlob payload)
		{
			m_typeCode = type;
			m_payload = payload;
            m_packetAge.Start();
		}

		public IPEndPoint ClientEndpoint
		{
			get { return m_clientEndpoint; }
			set { m_clientEndpoint = value; }
		}

        public Watch PacketAge
        {
            get { return m_packetAge; }
        }

		public TransportPacketType TypeCode
		{
			get { return m_typeCode; }
		}

		public BinaryBlob Payload
		{
			get { return m_payload; }
		}
	}
}
