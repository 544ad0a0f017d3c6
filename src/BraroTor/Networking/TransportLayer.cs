/*
 * TCP and UDP transports behind ITransportLayer. The TCP broadcaster accepts clients while input
 * is polled and keeps one TcpConnectionLayer per remote endpoint; each of those returns one
 * length-framed packet per Receive. The UDP broadcaster treats any sender as a client and restarts
 * its watch on each packet. Once a client's watch reaches a second, the next broadcast drops it,
 * and its connect and drop events run on the Unity sync queue. UdpTransportLayer is the
 * single-socket base that sends to one stored remote endpoint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace BraroTor.Networking
{
    /*
     * Supports multiple clients.
     * */
    public class TcpTransportBroadcaster : ITransportLayer
    {
        TcpListener m_listener;
        /// <summary>
        /// Keyed by the remote endpoint reported at accept time; SendTo looks clients up by that
        /// key.
        /// </summary>
        Dictionary<IPEndPoint, TcpConnectionLayer> m_connections =
            new Dictionary<IPEndPoint, TcpConnectionLayer>();

        public TcpTransportBroadcaster(int port)
        {
            m_listener = new TcpListener(IPAddress.Any, port);
            m_listener.Start();
        }
        public event ConnectionAction OnNewConnection;
        public event ConnectionAction OnDropConnection;

        /// <summary>
        /// Accepts at most one pending client per call, so several waiting clients are taken over
        /// successive polls.
        /// </summary>
        public void Listen()
        {
            // New connection
            if(m_listener.Pending())
            {
                TcpClient client = m_listener.AcceptTcpClient();
                m_connections.Add((IPEndPoint)client.Client.RemoteEndPoint,
                    new TcpConnectionLayer(client));
                if(OnNewConnection != null)
                {
                    // Unlike the UDP broadcaster, this event fires directly on the calling thread.
                    OnNewConnection((IPEndPoint)client.Client.RemoteEndPoint);
                }
            }
        }

        public int GetInputSize()
        {
            int inputSize = 0;
            // Polling for input is what admits new clients, so a server that never checks input
            // never accepts anyone.
            Listen();

            foreach(TcpConnectionLayer client in m_connections.Values)
            {
                inputSize += client.GetInputSize();
            }

            return inputSize;
        }
        /// <summary>
        /// Returns data from the first client with pending bytes in dictionary order, or null when
        /// none has any.
        /// </summary>
        public byte[] Receive(ref IPEndPoint endpoint)
        {
            foreach(TcpConnectionLayer client in m_connections.Values)
            {
                if(client.GetInputSize() > 0)
                {
                    return client.Receive(ref endpoint);
                }
            }
            return null;
        }
        public byte[] Receive()
        {
            var endpoint = new IPEndPoint(IPAddress.Any, 0);
            return Receive(ref endpoint);
        }

        // Broadcast Data
        public int Send(byte[] data)
        {
            // A failed send drops that client and fires OnDropConnection. Stepping i back keeps
            // the next client from being skipped, because ElementAt indexes the shrunken
            // collection. The method returns 0 whatever was sent.
            for(int i = 0; i < m_connections.Values.Count; i++)
            {
                TcpConnectionLayer cLayer = m_connections.Values.ElementAt(i);

                try
                {
                    cLayer.Send(data);
                } catch
                {
                    m_connections.Remove(cLayer.Endpoint);
                    if(OnDropConnection != null)
                    {
                        OnDropConnection(cLayer.Endpoint);
                    }
                    i--;
                }
            }
            return 0;
        }
        public int SendTo(byte[] data, IPEndPoint endpoint)
        {
            // Unknown endpoints are ignored and report 0 bytes.
            if(m_connections.ContainsKey(endpoint))
            {
                return m_connections[endpoint].Send(data);
            }
            return 0;
        }

        public void Close()
        {
            m_listener.Stop();
        }
    }

    /*
     * Client based interface
     * Supports sending to single client.
     * */
    public class TcpConnectionLayer : ITransportLayer
    {
        Socket m_client;
        IPEndPoint m_endpoint;

        /// <summary>
        /// Sockets run non-blocking with Nagle disabled, so small packets go out at once.
        /// </summary>
        public TcpConnectionLayer(TcpClient client)
        {
            m_client = client.Client;
            m_client.NoDelay = true;
            m_client.Blocking = false;
        }

        /// <summary>
        /// m_endpoint is set only on this path, so only outbound connections try to reconnect in
        /// Send.
        /// </summary>
        public TcpConnectionLayer(IPEndPoint endpoint) :
            this(new TcpClient())
        {
            m_endpoint = endpoint;
            // Connects in blocking mode so the constructor returns with a connected socket, then
            // switches back to non-blocking.
            m_client.Blocking = true;
            m_client.Connect(endpoint);
            m_client.Blocking = false;
        }

        protected TcpConnectionLayer() { }

        public IPEndPoint Endpoint
        {
            // Read from the socket on each access.
            get { return (IPEndPoint)m_client.RemoteEndPoint; }
        }
        public virtual int GetInputSize()
        {
            return m_client.Available;
        }
        public virtual byte[] Receive(ref IPEndPoint endpoint)
        {
            endpoint = Endpoint;
            return Receive();
        }
        public virtual byte[] Receive()
        {
            // One packet a call, as a datagram gives it: the 8-byte header tells the payload size,
            // and the rest of a packet split on the stream is waited for.
            m_client.Blocking = true;
            // Blocking is switched on only for this read and then restored, so GetInputSize
            // polling elsewhere stays non-blocking.
            var reader = new BinaryReader(new NetworkStream(m_client));
            byte[] header = reader.ReadBytes(8);
            // Header bytes 4 to 7 are the payload length that TransportConnection writes. The
            // header is kept in the returned data so TransportConnection can parse the frame
            // itself.
            byte[] data = header.Concat(reader.ReadBytes(BitConverter.ToInt32(header, 4))).ToArray();
            m_client.Blocking = false;
            return data;
        }

        public void Close()
        {
            m_client.Close();
        }
        public virtual int Send(byte[] data)
        {
            try
            {
                return m_client.Send(data);
            } catch
            {
                // On failure an outbound connection reconnects and waits for it; the failed data
                // is not resent and 0 is returned. An accepted connection rethrows, which lets
                // TcpTransportBroadcaster.Send drop it.
                if(m_endpoint != null)
                {
                    IAsyncResult res = m_client.BeginConnect(m_endpoint, null, null);
                    res.AsyncWaitHandle.WaitOne();
                }
                else
                {
                    throw;
                }
                return 0;
            }
        }
        public virtual int SendTo(byte[] data, IPEndPoint endpoint)
        {
            // The endpoint is ignored, since this socket has a single peer.
            return Send(data);
        }
    }

    /*
     * Supports multiple clients.
     * */
    public class UdpTransportBroadcaster : UdpTransportLayer
    {
        /// <summary>
        /// Holds a watch per sender endpoint; Receive adds entries and dropConnection removes them.
        /// </summary>
        Dictionary<IPEndPoint, Watch> m_remoteClients =
            new Dictionary<IPEndPoint, Watch>();

        public UdpTransportBroadcaster(int port) :
            base(port)
        { }

        public UdpTransportBroadcaster(int port, ConnectionAction action) :
            base(port)
        {
            OnNewConnection += action;
        }

        public event ConnectionAction OnNewConnection;
        public event ConnectionAction OnDropConnection;

        public override int Send(byte[] data)
        {
            for(int i = 0; i < m_remoteClients.Count; i++)
            {
                var pair = m_remoteClients.ElementAt(i);

                // Clients whose watch shows a second or more are dropped instead of sent to, as
                // are clients whose send throws. i steps back after each drop, and the data length
                // is returned even if no client was sent to.
                if(pair.Value.ElapsedSeconds < 1)
                {
                    try
                    {
                        SendTo(data, pair.Key);
                    } catch
                    {
                        dropConnection(pair.Key);
                        i--;
                    }
                } else
                {
                    dropConnection(pair.Key);
                    i--;
                }
            }
            return data.Length;
        }

        void dropConnection(IPEndPoint endpoint)
        {
            if(OnDropConnection != null)
            {
                // The drop event is queued for the Unity sync queue, while the client is removed
                // at once.
                UnitySyncObject.Singleton.Enqueue(
                    new BraroTor.Threading.SyncObjectTask((objects) =>
                {
                    OnDropConnection(endpoint);
                    return null;
                }, null));
            }
            m_remoteClients.Remove(endpoint);
        }
        public override byte[] Receive()
        {
            var endpoint = new IPEndPoint(System.Net.IPAddress.Any, 0);
            return Receive(ref endpoint);
        }
        public override byte[] Receive(ref IPEndPoint endpoint)
        {
            byte[] data = base.Receive(ref endpoint);
            // A ref parameter cannot be captured by a lambda, so the endpoint is copied for the
            // queued event.
            var localEndpoint = endpoint;

            if(!m_remoteClients.ContainsKey(endpoint))
            {
                m_remoteClients.Add(endpoint, new Watch());

                if(OnNewConnection != null)
                {
                    UnitySyncObject.Singleton.Enqueue(
                        new BraroTor.Threading.SyncObjectTask((objects) =>
                        {
                            OnNewConnection(localEndpoint);
                            return null;
                        }, null));
                }
            }
            else
            {
                // Each packet from a known client restarts its watch, which keeps it in Send's
                // broadcast list.
                m_remoteClients[endpoint].Reset();
            }
            return data;
        }
    }
    public class UdpTransportLayer : ITransportLayer
    {
        IPEndPoint m_remoteEndpoint;
        UdpClient m_client;

        public UdpTransportLayer()
        {
            m_client = new UdpClient();
        }
        public UdpTransportLayer(int port)
        {
            // Binds to the given port; the parameterless constructor lets the system choose the
            // local port.
            m_client = new UdpClient(port);
        }

        public UdpClient UdpConnection
        {
            get { return m_client; }
        }

        public IPEndPoint RemoteEndpoint
        {
            get { return m_remoteEndpoint; }
            set { m_remoteEndpoint = value; }
        }
        public int GetInputSize()
        {
            return m_client.Available;
        }
        public void Close()
        {
            m_client.Close();
        }
        public virtual byte[] Receive(ref IPEndPoint endpoint)
        {
            // UdpClient.Receive blocks until a datagram arrives and fills endpoint with its
            // sender.
            return m_client.Receive(ref endpoint);
        }
        public virtual byte[] Receive()
        {
            var endpoint = new IPEndPoint(System.Net.IPAddress.Any, 0);
            return Receive(ref endpoint);
        }
        public int SendTo(byte[] data, IPEndPoint remoteEndpoint)
        {
            return m_client.Send(data, data.Length, remoteEndpoint);
        }
        public virtual int Send(byte[] data)
        {
            try
            {
                // Any send exception is swallowed and reported as 0 bytes.
                return SendTo(data, m_remoteEndpoint);
            } catch
            {
                return 0;
            }
        }
    }
}
