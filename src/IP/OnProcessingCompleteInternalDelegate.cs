using System;
using System.Runtime.InteropServices;
namespace PELRIMEX.FPSDK.IP
{
	/// <summary>
	/// The native form of OnProcessingCompleteDelegate, which IPCallback.OnProcessingCompleteInternal wraps.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate bool OnProcessingCompleteInternalDelegate(UInt32 FingerIndex, PatternType Pattern, int numSingularity, [MarshalAs(UnmanagedType.LPArray, SizeConst = 16)] Singularity[] Singularities);
}
