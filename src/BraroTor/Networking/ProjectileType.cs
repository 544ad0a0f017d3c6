/*
 * Byte-sized projectile kinds; zero, the default value, is Slug.
 */
namespace BraroTor.Networking
{
	public enum ProjectileType : byte
	{
		
		Slug      = 0x0,		
		Missile   = 0x1
		
	}
	
}
