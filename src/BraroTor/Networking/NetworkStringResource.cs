/*
 * Strings identified by integer ids and held in a static table, plus the packets that exchange
 * that table. Creating a NetworkString from a value takes the next id from a static counter and
 * records it in the table. Given an index of ids, UpdateTabeIndex schedules an empty-content
 * packet for each id it lacks and drops local ids the index leaves out. Content packets carry an
 * id with its text, and removing a string schedules a fresh index packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroTor.Networking
{
    public class NetworkString
    {
	    /// <summary>
	    /// Shared by all instances; the first id issued is 1, so this counter never yields 0.
	    /// </summary>
	    static int m_lastId = 0;
        int m_id;
        string m_value = string.Empty;

        public NetworkString(string value)
        {
            m_value = value;
            // Increments the counter and takes the new value; for example, 0 becomes 1 for the
            // first string.
            m_id = m_lastId = m_lastId + 1;

            // For a new id the table stores its own NetworkString, not this instance, so later
            // Value changes here do not reach the table.
            NetworkStringTable.UpdateTable(m_id, value);
        }

        /// <summary>
        /// Leaves Value empty and does not touch the table.
        /// </summary>
        public NetworkString(int id)
        {
            m_id = id;
        }

        public NetworkString(int id, string value)
        {
			
			m_id = id;
			m_value = value;
        }

        public int Id
        {
            get { return m_id; }
        }
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public override string ToString()
        {
			return Value;
        }
    }

/********************************
 * 
 * String Resource
 * Packets
 * 
 ********************************/

    public class NetworkStringResourcePacket : TransportPacket
    {
        public NetworkStringResourcePacket(ResourcePacketType type) :
            base(TransportPacketType.Resource,
                new BinaryBlob())
        {
            // Byte 0 of every resource payload is the ResourcePacketType, and subclasses append
            // after it.
            Payload.BlobWriter.Write((Byte)type);
        }
	
        public NetworkStringResourcePacket(BinaryBlob blob) :
            base(TransportPacketType.Resource, blob)
        { }

        public ResourcePacketType ResourceType
        {
            get { return (ResourcePacketType)Payload.ReadByte(0); }
            set { Payload.WriteByte(0, (byte)value); }
        }
    }

    public class NetworkStringTableIndexPacket : NetworkStringResourcePacket
    {
        public NetworkStringTableIndexPacket(int[] resourceIndex) :
            base(ResourcePacketType.Index)
        {
            // Layout: a 2-byte count at offset 1, then one 4-byte id per entry from offset 3.
            Payload.BlobWriter.Write((Int16)resourceIndex.Length);
            foreach(int resourceId in resourceIndex)
            {
                Payload.BlobWriter.Write(resourceId);
            }
        }

        public NetworkStringTableIndexPacket(BinaryBlob blob) :
            base(blob)
        { }

        public int[] TableIndex
        {
            get
            {
                // Clamps the count to what the buffer holds. For example, a 15-byte payload
                // claiming 10 ids gives min(10, (15-3)/4) = 3, and a negative count gives 0.
                int count = Payload.Buffer.Length < 3 ? 0 :
                    Math.Max(0, Math.Min(Payload.ReadShort(1), (Payload.Buffer.Length - 3) / 4));
                int[] resourceIndex = new int[count];
                for(int i = 0; i < resourceIndex.Length; i++)
                {
                    resourceIndex[i] = Payload.ReadInt(3 + (i * 4));
                }
                return resourceIndex;
            }
        }
    }

    public class NetworkStringContentPacket : NetworkStringResourcePacket
    {
        public NetworkStringContentPacket(int id, string value) :
            base(ResourcePacketType.Content)
        {
            // The id fills offsets 1 to 4, so the string begins at 5, which is where the receiving
            // constructor places the string iterator.
            Payload.BlobWriter.Write(id);
            Payload.Strings.WriteString(value);
        }

        public NetworkStringContentPacket(BinaryBlob blob) : 
            base(blob)
        { 
            // set string iterator
            Payload.Strings.SetPosition(5);
        }

        public int ResourceId
        {
            get { return Payload.ReadInt(1); }
        }

        public string ResourceValue
        {
            get { return Payload.Strings[0]; }
        }
    }

    public class NetworkStringEmptyContentPacket : NetworkStringResourcePacket
    {
        public NetworkStringEmptyContentPacket(int id) :
            base(ResourcePacketType.EmptyContent)
        {
            // Same id position as content packets, with no string after it.
            Payload.BlobWriter.Write(id);
        }

        public NetworkStringEmptyContentPacket(BinaryBlob blob) : 
            base(blob)
        { }

        public Int32 ResourceId
        {
            get { return Payload.ReadInt(1); }
        }
    }
    

/*******************************
 * Network String Table
 * 
 * Keeps track of Network Strings
*******************************/
    public class NetworkStringTable
    {
        public NetworkStringTable() 
        { 
        }

        static Dictionary<int, NetworkString> m_strings =
            new Dictionary<int, NetworkString>();

        /// <summary>
        /// An unknown id returns a new empty NetworkString that is not added to the table.
        /// </summary>
        public static NetworkString GetString(int id)
        {
            if(m_strings.ContainsKey(id))
            {
                return m_strings[id];
            }
            return new NetworkString(id, string.Empty);
        }
        public static Int32[] ResourceIndex
        {
            get { return m_strings.Keys.ToArray(); }
        }
        public static void UpdateTabeIndex(int[] index)
        {
            foreach(Int32 id in index)
            {
                if(!m_strings.ContainsKey(id))
                {
                    NetworkLoop.SchedulePacket(
                        new NetworkStringEmptyContentPacket(id));
                }
            }
            List<int> newIndex = index.ToList();
            // Keys.Count is re-read on each pass and i steps back after each removal, so every key
            // is checked even as the dictionary shrinks.
            for(int i = 0; i < m_strings.Keys.Count; i++)
            {
                if(!newIndex.Contains(m_strings.Keys.ElementAt(i)))
                {
                    m_strings.Remove(m_strings.Keys.ElementAt(i));
                    i--;
                }
            }
        }

        public static void Remove(int id)
        {
            if(m_strings.ContainsKey(id))
            {
                m_strings.Remove(id);
            }

            // The index packet is scheduled even when the id was absent.
            NetworkLoop.SchedulePacket(
                new NetworkStringTableIndexPacket(ResourceIndex));
        }
        /// <summary>
        /// Updates the stored entry in place, or stores a new NetworkString for an unseen id.
        /// </summary>
        public static void UpdateTable(int id, string dat)
        {
            if(m_strings.ContainsKey(id))
            {
                m_strings[id].Value = dat;
            } else
            {
                NetworkString str = new NetworkString(id, dat);
                m_strings.Add(id, str);
            }
        }
    }
}
