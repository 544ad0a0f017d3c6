/*
 * Handshake sync packets. SyncHello carries a 4-byte server address at offsets 1 to 4, followed by
 * the server name from offset 5. SyncJoin carries a player name from offset 1, and SyncServer
 * holds an RPC port. Each receiving constructor places the string iterator at the offset the
 * sending constructor wrote to, so Strings[0] returns that string.
 */
using System;
using System.Linq;
using System.Net;

namespace BraroTor.Networking
{
    public class SyncHello : SyncPacket
    {
        public SyncHello(string serverName) :
            base(SyncPacketType.HelloSync)
        {
            // A zeroed address placeholder, so the string region starts at 5 whatever address is
            // set later.
            Payload.WriteBytes(1, new byte[4]);

            Payload.Strings.SetPosition(5);
            Payload.Strings.WriteString(serverName);
        }


        public SyncHello(BinaryBlob blob) :
            base(blob)
        {
            // set string iterator
            Payload.Strings.SetPosition(5);
        }

        public IPEndPoint ServerEndpoint
        {
            get
            {
                // Reads exactly four bytes, so the address is IPv4.
                var bytes = Payload.ReadBytes(1, 4);
                var address = new IPAddress(bytes);


                return new IPEndPoint(address, 1100);
            }
            set
            {
                // Writes all of the address's bytes at offset 1; only a 4-byte IPv4 address fits
                // before the string at 5.
                Payload.WriteBytes(1, value.Address.GetAddressBytes());
            }
        }

        public string ServerName
        {
            get
            {
                return Payload.Strings[0];
            }
        }
    }

    public class SyncJoin : SyncPacket
    {
        public SyncJoin(string name) :
            base(SyncPacketType.JoinSync)
        {
            Payload.Strings.SetPosition(1);
            Payload.Strings.WriteString(name);
        }

        public SyncJoin(BinaryBlob blob) :
            base(blob)
        {
            // set string iterator
            Payload.Strings.SetPosition(1);
        }

        public string PlayerName
        {
            get
            {
                return Payload.Strings[0];
            }
        }
        public UnityEngine.Color32 PlayerColor
        {
            get
            {
                return UnityEngine.Color.blue;
            }
        }

        public string Password
        {
            get
            {
                return string.Empty;
            }
        }
    }

    public class SyncServer : SyncPacket
    {
        public SyncServer() :
            base(SyncPacketType.ServerSync)
        {
            // The port short sits at offsets 1 and 2, followed by one zero byte at 3.
            Payload.BlobWriter.Write((short)0);
            Payload.BlobWriter.Write((Byte)0);
        }

        public SyncServer(BinaryBlob blob) :
            base(blob)
        {

        }

        public void AddPlayer(ServerPlayer player)
        {
            
        }

        public ServerPlayer[] Players
        {
            get
            {
                return null;
            }
        }

        public short RpcPort
        {
            get { return Payload.ReadShort(1); }
            set { Payload.WriteShort(1, value); }
        }
    }


    public class SyncClient : SyncPacket
    {
        public SyncClient() :
            base(SyncPacketType.ClientSync)
        {

        }

        public SyncClient(BinaryBlob blob) :
            base(blob)
        {

        }

        public UnityEngine.Color32 PlayerColor
        {
            get
            {
                return UnityEngine.Color.red;
            }
        }

        public string PlayerName
        {
            get
            {
                return string.Empty;
            }
        }
    }
}
