/*
 * Callback signature that receives an IPEndPoint and returns nothing.
 */
using System.Net;

namespace BraroTor.Networking
{
	public delegate void ConnectionAction(IPEndPoint endpoint);

}
