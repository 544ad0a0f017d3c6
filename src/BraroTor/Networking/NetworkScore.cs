/*
 * A player's score, kept as a raw blob: the constructor appends the fields in a fixed order, and
 * each property reads or writes its own byte offset. The name travels as a NetworkString id, so
 * the text itself is shared through NetworkStringTable.
 */
using System;

namespace BraroTor.Networking
{
    public class NetworkScore : NetworkObject
    {
        public NetworkScore(Player player) :
            base()
        {
            ThatIsType = SyncThatIsType.Score;

            // These three bytes are what Color fills. With them in place, the fields that follow
            // line up with the offsets 9, 11, 13, 15 and 19 that the getters read.
            m_blob.BlobWriter.Write(new byte[3]);

            // Kills
            m_blob.BlobWriter.Write((Int16)(0));

            // Deaths
            m_blob.BlobWriter.Write((Int16)(0));

            // Assists
            m_blob.BlobWriter.Write((Int16)(0));

            // Score
            m_blob.BlobWriter.Write(0);

            // PlayerName ID
            m_blob.BlobWriter.Write(new NetworkString(player.PlayerName).Id);

            Color = player.PlayerColor;
        }

        public NetworkScore(int id) :
            base(id)
        {
        }

        public UnityEngine.Color32 Color
        {
            get { return m_blob.ReadColor(6); }
            set { m_blob.WriteColor(6, value); }
        }
        public Int16 Kills
        {
            get { return m_blob.ReadShort(9); }
            set { m_blob.WriteShort(9, value); }
        }

        public Int16 Deaths
        {
            get { return m_blob.ReadShort(11); }
            set { m_blob.WriteShort(11, value); }
        }

        public Int16 Assists
        {
            get { return m_blob.ReadShort(13); }
            set { m_blob.WriteShort(13, value); }
        }

        public int Score
        {
            get { return m_blob.ReadInt(15); }
            set { m_blob.WriteInt(15, value); }
        }
        public string PlayerName
        {
            get
            {
                NetworkString name = 
                    NetworkStringTable.GetString(m_blob.ReadInt(19));
                // An id missing from the table gives an empty value, which is shown as "Player".
                if(name.Value != string.Empty)
                {
                    return name.Value;
                }
                return "Player";
            }
        }
    }
}
