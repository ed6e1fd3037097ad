/*
 * Holds two short values, M1 and M2, for one matched minutia pair, packed with one-byte alignment.
 */
using System;
using System.Runtime.InteropServices;
namespace PELRIMEX.FPSDK.MA
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential, Size = 2, Pack = 1)]
	public struct MinutiaPair
	{
		public short M1;
		public short M2;
	}
}
