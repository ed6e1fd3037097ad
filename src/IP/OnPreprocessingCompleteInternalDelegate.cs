using System;
using System.Runtime.InteropServices;
namespace PELRIMEX.FPSDK.IP
{
	/// <summary>
	/// The native form of OnPreprocessingCompleteDelegate, which IPCallback.OnPreprocessingCompleteInternal wraps.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate bool OnPreprocessingCompleteInternalDelegate(UInt32 FingerIndex, ref FrameInternal Frame);
}
