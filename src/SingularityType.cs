/*
 * Names singularity kinds; Loop follows Whorl = 1 and so is 2, while Delta is 8.
 */
namespace PELRIMEX.FPSDK
{
	public enum SingularityType
	{
		Whorl = 1,
		Loop,
		Delta = 8
	}
}
