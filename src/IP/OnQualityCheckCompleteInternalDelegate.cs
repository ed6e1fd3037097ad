using System;
using System.Runtime.InteropServices;
namespace PELRIMEX.FPSDK.IP
{
	/// <summary>
	/// The native form of OnQualityCheckCompleteDelegate, which IPCallback.OnQualityCheckCompleteInternal wraps.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate bool OnQualityCheckCompleteInternalDelegate(UInt32 FingerIndex, byte Quality);
}
