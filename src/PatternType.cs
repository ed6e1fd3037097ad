/*
 * Classifies fingerprint patterns, giving each member its own bit from 1 up to 128 and a readable
 * description.
 */
using System.ComponentModel;
namespace PELRIMEX.FPSDK
{
	public enum PatternType
	{
		[Description("Classical arch pattern")]
		ArchClassical = 1,
		/// <summary>
		/// This member has no explicit value, so it takes the next one after 1, which is 2, and the
		/// one-bit-per-member pattern holds.
		/// </summary>
		[Description("Tented arch pattern")]
		ArchUnknown,
		[Description("Classical right loop pattern")]
		LoopRightClassical = 4,
		[Description("Non-Classical right loop pattern")]
		LoopRightUnknown = 8,
		[Description("Classical left loop pattern")]
		LoopLeftClassical = 16,
		[Description("Non-Classical left loop pattern")]
		LoopLeftUnknown = 32,
		[Description("Classical whorl pattern")]
		WhorlClassical = 64,
		/// <summary>
		/// No member has the value 0, so default(PatternType) matches none of them.
		/// </summary>
		[Description("Unknown complicated pattern")]
		WhorlUnknown = 128
	}
}
