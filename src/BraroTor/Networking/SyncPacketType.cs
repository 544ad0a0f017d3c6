/*
 * Byte codes 0 through 7 for sync packet kinds; zero, the default, is Empty.
 */
namespace BraroTor.Networking
{
	public enum SyncPacketType : byte
	{
		Empty       = 0x0,
		ClientSync  = 0x1,
		ServerSync  = 0x2,
		WhatIs      = 0x3,
		ThatIs      = 0x4,
		PlayerSync  = 0x5,
		HelloSync   = 0x6,
		JoinSync    = 0x7
	}
	
}
