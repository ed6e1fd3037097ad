/*
 * Holds a finger count together with a native data pointer.
 */
using System;
namespace PELRIMEX.FPSDK.IP
{
	internal struct CaptureData
	{
		public uint numFinger;
		public IntPtr data;
	}
}
