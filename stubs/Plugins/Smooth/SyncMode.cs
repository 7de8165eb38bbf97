// Replaces the store asset "Smooth Sync" (Noble Whale Studios, UNet edition): Smooth.SyncMode, which axes are synced.
namespace Smooth
{
	public enum SyncMode
	{
		XYZ = 0,
		NONE = 8
	}
}
