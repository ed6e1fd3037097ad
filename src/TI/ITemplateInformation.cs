/*
 * Declares how to read a template: the finger count, and for one finger chosen by FingerIndex its
 * quality, summary info, minutiae, singularities with the pattern, area bytes and frame.
 */
using System.Drawing;
namespace PELRIMEX.FPSDK.TI
{
	public interface ITemplateInformation
	{
		byte GetQuality(byte[] Template, int FingerIndex);

		TemplateInfo GetTemplateInfo(byte[] Template, int FingerIndex);

		int GetNFingers(byte[] Template);

		Minutiae[] GetMinutiae(byte[] Template, int FingerIndex);

		Singularity[] GetSingularity(byte[] Template, int FingerIndex, out PatternType Pattern);

		byte[] GetArea(byte[] Template, int FingerIndex);

		Rectangle GetFrame(byte[] Template, int FingerIndex);
	}
}
