/*
 * Int-backed transport packet kinds 0 through 4; zero, the default, is Sync.
 */
using System;
using static BraroTor.Networking.BinaryBlob;

namespace BraroTor.Networking
{
	public enum TransportPacketType : int
	{
		
		Sync     = 0x0,
		Rpc      = 0x1,
		Object   = 0x2,
		Input    = 0x3,
		Resource = 0x4
		
	}

}
