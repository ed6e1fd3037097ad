/*
 * Callback that gets a finger index with its pattern class and singularities, and returns a bool.
 */
namespace PELRIMEX.FPSDK.IP
{
	public delegate bool OnProcessingCompleteDelegate(uint FingerIndex, PatternType Pattern, Singularity[] Singularity);
}
