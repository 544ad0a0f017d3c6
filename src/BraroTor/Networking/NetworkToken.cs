/*
 * Sync packets all use byte 0 for the SyncPacketType; each subclass lays out its fields after it
 * and reads them back at fixed offsets. The WhatIs and ThatIs packets hold id lists with a
 * one-byte count at offset 1 and entries placed at 2 plus index times the entry size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroTor.Networking
{

    /********************************
     * 
     * Sync Packets
     * 
     ********************************/
    public class SyncPacket : TransportPacket
    {
        public SyncPacket(SyncPacketType type = SyncPacketType.Empty) :
            base(TransportPacketType.Sync, new BinaryBlob())
        {
            // Defaults to Empty; subclasses pass their own type.
            Payload.BlobWriter.Write((Byte)type);
        }

        public SyncPacket(BinaryBlob blob) :
            base(TransportPacketType.Sync, blob)
        { }

        public SyncPacketType SyncType
        {
            get { return (SyncPacketType)Payload.ReadByte(0); }
            set { Payload.WriteByte(0, (Byte)value); }
        }
    }

    /********************************
     * 
     * Player Sync Packets
     * 
     ********************************/
    public class SyncPlayer : SyncPacket
    {
        public SyncPlayer(Int32 id) :
            base(SyncPacketType.PlayerSync)
        {
            // The player id occupies offsets 1 to 4.
            Payload.BlobWriter.Write(id);
        }

        public SyncPlayer(BinaryBlob blob) :
            base(blob)
        { }

        public Int32 PlayerId
        {
            get { return Payload.ReadInt(1); }
        }
    }

    /********************************
     * 
     * NetworkWhatIs Sync Packets
     * 
     ********************************/
    public class SyncWhatIs : SyncPacket
    {
        public SyncWhatIs() :
            base(SyncPacketType.WhatIs)
        {
            // An empty list is a count byte of 0 at offset 1.
            Payload.BlobWriter.Write((Byte)(0));
        }
        public SyncWhatIs(int[] whatIs) :
            base(SyncPacketType.WhatIs)
        {
            Payload.BlobWriter.Write((Byte)0);
            foreach(Int32 what in whatIs)
            {
                AddWhatIs(what);
            }
        }

        public SyncWhatIs(BinaryBlob blob) :
            base(blob)
        { }

        /// <summary>
        /// Reads the count, writes the id into the next 4-byte slot and stores count + 1. For
        /// example, with a count of 2 the id goes at 2 + 2×4 = 10. The count is a byte, so after
        /// 255 entries it wraps to 0.
        /// </summary>
        public void AddWhatIs(Int32 val)
        {
            Byte index = Payload.ReadByte(1);
            Payload.WriteInt(2 + (index * 4), val);
            Payload.WriteByte(1, ++index);
        }

        public Int32[] WhatIs
        {
            get
            {
                // Counts only whole 4-byte slots in the buffer. For example, a 10-byte payload
                // claiming 5 entries gives min(5, (10-2)/4) = 2.
                int count = Payload.Buffer.Length < 2 ? 0 :
                    Math.Min(Payload.ReadByte(1), (Payload.Buffer.Length - 2) / 4);
                Int32[] whatIs = new Int32[count];
                for(int i = 0; i < whatIs.Length; i++)
                {
                    whatIs[i] = Payload.ReadInt(2 + (i * 4));
                }
                return whatIs;
            }
        }
    }

    /*******************************
     *
     * NetworkThatIs Packets
     * 
     *******************************/
    public class SyncThatIs : SyncPacket
    {
        public SyncThatIs() :
            base(SyncPacketType.ThatIs)
        {
            Payload.BlobWriter.Write((Byte)(0));
        }
        public SyncThatIs(KeyValuePair<int, SyncThatIsType>[] values ) :
            base(SyncPacketType.ThatIs)
        {
            Payload.BlobWriter.Write((Byte)0);
            foreach(KeyValuePair<int, SyncThatIsType>value in values)
            {
                AddThatIs(value);
            }
        }
        public SyncThatIs(BinaryBlob blob) :
            base(blob)
        { }

        /// <summary>
        /// The type is cast to a byte but stored as a full int, which matches the ReadInt in
        /// ThatIs. For example, index 1 puts the key at 10 and the type at 14.
        /// </summary>
        public void AddThatIs(KeyValuePair<Int32, SyncThatIsType> val)
        {
            Byte index = Payload.ReadByte(1);
            Payload.WriteInt(2 + (index * 8), val.Key);
            Payload.WriteInt(2 + (index * 8) + 4, (byte)val.Value);
            Payload.WriteByte(1, ++index);
        }

        // instance 0-3; type 4-7; 8 per 
        public KeyValuePair<Int32, SyncThatIsType>[] ThatIs
        {
            get
            {
                // Same clamping as WhatIs, but with 8-byte entries; a payload shorter than 2 bytes
                // gives an empty array.
                int count = Payload.Buffer.Length < 2 ? 0 :
                    Math.Min(Payload.ReadByte(1), (Payload.Buffer.Length - 2) / 8);
                KeyValuePair<Int32, SyncThatIsType>[] thatIs = 
                    new KeyValuePair<Int32, SyncThatIsType>[count];
                for(int i = 0; i < thatIs.Length; i++)
                {
                    thatIs[i] = new KeyValuePair<Int32, SyncThatIsType>(
                        Payload.ReadInt(2 + (i * 8)),
                        (SyncThatIsType)Payload.ReadInt(2 + (i * 8) + 4));
                }
                return thatIs;
            }
        }
    }

    /********************************
     * 
     * ServerPlayer Sync Packets
     * 
     ********************************/

    public class ServerPlayer
    {
        string m_name;
        int m_id;
        Byte[] m_address;

        public ServerPlayer(string name, int id, byte[] address)
        {
            
        }

        public string PlayerName
        {
            get { return m_name; }
        }

        public int PlayerId
        {
            get { return m_id; }
        }

        public System.Net.IPEndPoint PlayerEndpoint
        {
            get 
            { 
                return new System.Net.IPEndPoint(
                    System.Net.IPAddress.Any,
                    0); 
            }
        }
    }
}
