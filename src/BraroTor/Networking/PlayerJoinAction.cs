/*
 * Callback signature that receives a SyncJoin and returns nothing.
 */
namespace BraroTor.Networking
{
	public delegate void PlayerJoinAction(SyncJoin join);
	
}
