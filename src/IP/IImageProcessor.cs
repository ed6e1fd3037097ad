/*
 * Declares how input finger images become one template byte array with an overall quality, and how
 * a multi-finger template is split into per-finger templates and joined back. Each Process
 * overload adds more to the call: first processing parameters, then optional callbacks for each
 * stage, then an array of rectangles for the frames.
 */
using System.Drawing;
using System.Runtime.InteropServices;
namespace PELRIMEX.FPSDK.IP
{
	public interface IImageProcessor
	{
		byte[] Process(InputImage[] Images, out byte Quality);

		byte[] Process(InputImage[] Images, out byte Quality, ProcessParams ProcessParams);

		/// <summary>
		/// Each callback gets the index of the finger it reports on and returns a bool.
		/// </summary>
		byte[] Process(InputImage[] Images, out byte Quality, ProcessParams ProcessParams, [Optional] OnPreprocessingCompleteDelegate OnPreprocessingComplete, [Optional] OnQualityCheckCompleteDelegate OnQualityCheckComplete, [Optional] OnProcessingCompleteDelegate OnProcessingComplete, [Optional] OnSkeletonCompleteDelegate OnSkeletonComplete);

		byte[] Process(InputImage[] Images, out byte Quality, ProcessParams ProcessParams, Rectangle[] ResultingFrames, [Optional] OnPreprocessingCompleteDelegate OnPreprocessingComplete, [Optional] OnQualityCheckCompleteDelegate OnQualityCheckComplete, [Optional] OnProcessingCompleteDelegate OnProcessingComplete, [Optional] OnSkeletonCompleteDelegate OnSkeletonComplete);

		Template[] Split(Template Template);

		Template Join(Template[] Templates);
	}
}
