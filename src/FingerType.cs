/*
 * Names the finger that an image or template comes from, with a readable description attached to
 * each member.
 */
using System.ComponentModel;
namespace PELRIMEX.FPSDK
{
	public enum FingerType
	{
		/// <summary>
		/// Unknown has the value 0, so default(FingerType) and zeroed fields read as Unknown; the
		/// later members count up by one to LeftLittleFinger at 10.
		/// </summary>
		[Description("Unknown")]
		Unknown,
		[Description("Right thumb")]
		RightThumb,
		[Description("Right index finger")]
		RightIndexFinger,
		[Description("Right middle finger")]
		RightMiddleFinger,
		[Description("Right ring finger")]
		RightRingFinger,
		[Description("Right little finger")]
		RightLittleFinger,
		/// <summary>
		/// The left hand starts at 6, right after RightLittleFinger at 5.
		/// </summary>
		[Description("Left thumb")]
		LeftThumb,
		[Description("Left index finger")]
		LeftIndexFinger,
		[Description("Left middle finger")]
		LeftMiddleFinger,
		[Description("Left ring finger")]
		LeftRingFinger,
		[Description("Left little finger")]
		LeftLittleFinger
	}
}
