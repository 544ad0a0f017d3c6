/*
 * Handler contract that takes a TransportPacket and answers with a bool.
 */
using static BraroTor.Networking.BinaryBlob;

namespace BraroTor.Networking
{
	public interface INetworkPacketHandler
	{
		bool HandlePacket(TransportPacket packet);
	}

}
