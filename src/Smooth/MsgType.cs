/*
 * Extends the UNet message types with three Smooth Sync ids just below short.MaxValue.
 */
namespace Smooth
{
	public class MsgType : UnityEngine.Networking.MsgType
	{
        public static short SmoothSyncFromServerToBatch = 32764;
        public static short SmoothSyncFromServerToNonOwners = 32765;
        public static short SmoothSyncFromOwnerToServer = 32766;
	}
}
