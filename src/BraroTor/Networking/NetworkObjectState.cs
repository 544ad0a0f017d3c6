/*
 * Two int-backed states; Exist is zero, so a default value means Exist.
 */
namespace BraroTor.Networking
{
    public enum NetworkObjectState : int {
    	
    	Exist     = 0,
    	Destroyed = 1
    	
    }

}
