/*
 * Lists three search speed settings, numbered 0 to 2 by default.
 */
namespace PELRIMEX.FPSDK.MA
{
	public enum SearchSpeed
	{
		Low,
		Normal,
		Fast
	}
}
