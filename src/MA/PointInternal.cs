/*
 * A point of two ints with one-byte packing, 8 bytes in total.
 */
using System.Runtime.InteropServices;
namespace PELRIMEX.FPSDK.MA
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct PointInternal
	{
		public int X;
		public int Y;
	}
}
