/*
 * Byte-array transport contract: receive, optionally filling a ref endpoint, send with or without
 * an explicit IPEndPoint, and close.
 */
using System.Net;

namespace BraroTor.Networking
{
	public interface ITransportLayer
	{
		int GetInputSize();
		byte[] Receive(ref IPEndPoint endpoint);
		byte[] Receive();
		int Send(byte[] data);
		int SendTo(byte[] data, IPEndPoint endpoint);
		void Close();
	}

}
