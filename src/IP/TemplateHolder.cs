/*
 * Holds a native template pointer with its finger count, size and quality byte.
 */
using System;
namespace PELRIMEX.FPSDK.IP
{
	internal struct TemplateHolder
	{
		public IntPtr pTemplate;
		public uint numFinger;
		public uint size;
		public byte quality;
	}
}
