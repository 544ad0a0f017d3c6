/*
 * Seven byte codes, 0 through 6; zero, the default value, is Unknown.
 */
namespace BraroTor.Networking
{
	public enum SyncThatIsType : byte
	{
		Unknown        = 0x0,
		Score          = 0x1,
		DoesNotExist   = 0x2,
		SceneObject    = 0x3,
		Player         = 0x4,
		Projectile     = 0x5,
		Explosion      = 0x6
	}
	
}
