/*
 * Callback that gets a finger index and a preliminary quality byte, and returns a bool.
 */
namespace PELRIMEX.FPSDK.IP
{
	public delegate bool OnQualityCheckCompleteDelegate(uint FingerIndex, byte PrelimQuality);
}
