/*
 * Int-backed resource packet kinds; zero, the default value, is Index.
 */
using System;

namespace BraroTor.Networking
{
	
	public enum ResourcePacketType : int
	{
		
		Index        = 0x0,
		Content      = 0x1,
		EmptyContent = 0x2
		
	}
	
}
