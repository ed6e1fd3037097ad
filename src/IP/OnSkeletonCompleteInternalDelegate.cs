using System;
using System.Runtime.InteropServices;
namespace PELRIMEX.FPSDK.IP
{
	/// <summary>
	/// The native form of OnSkeletonCompleteDelegate, which IPCallback.OnSkeletonCompleteInternal wraps.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate bool OnSkeletonCompleteInternalDelegate(UInt32 FingerIndex, IntPtr skeleton, Int32 size);
}
