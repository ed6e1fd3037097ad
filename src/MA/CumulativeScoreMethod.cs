/*
 * Lists three cumulative score options, numbered 0 to 2 by default.
 */
namespace PELRIMEX.FPSDK.MA
{
	public enum CumulativeScoreMethod
	{
		Weighted,
		LowBinning,
		HighBinning
	}
}
