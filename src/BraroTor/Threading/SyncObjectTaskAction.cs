/*
 * Delegate returning an object; callers may pass any number of arguments, separately or as an
 * array.
 */
namespace BraroTor.Threading
{
	public delegate object SyncObjectTaskAction(params object[] parameters);
	
}
