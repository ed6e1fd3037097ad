/*
 * Callback that gets a finger index and its skeleton bytes, and returns a bool.
 */
namespace PELRIMEX.FPSDK.IP
{
	public delegate bool OnSkeletonCompleteDelegate(uint FingerIndex, byte[] Skeleton);
}
