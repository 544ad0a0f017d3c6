/*
 * Abstract base for a connection that only stores the remote endpoint it was built with;
 * subclasses supply Receive and Send.
 */
using System.Net;

namespace BraroTor.Networking
{
	public abstract class Connection
	{
		IPEndPoint m_remoteEndpoint;
		public abstract byte[] Receive();
		public abstract int Send(byte[] data);

		public Connection(IPEndPoint endpoint)
		{
			m_remoteEndpoint = endpoint;
		}

		public IPEndPoint RemoteEndpoint
		{
			get { return m_remoteEndpoint; }
		}
    }
}
