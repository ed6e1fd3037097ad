/*
 * Names the two minutia kinds: Bifurcation is 0 and Ending is 1.
 */
namespace PELRIMEX.FPSDK
{
	public enum MinutiaeType
	{
		Bifurcation,
		Ending
	}
}
