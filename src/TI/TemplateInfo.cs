/*
 * Public summary of one template. Unlike TemplateInfoInternal, it holds a single Version, a
 * FingerType, a byte quality and int counts.
 */
using System;
namespace PELRIMEX.FPSDK.TI
{
	[Serializable]
	public struct TemplateInfo
	{
		public int Size;
		public Version Version;
		public FingerType Finger;
		public int ProductId;
		public byte Quality;
		public int Points;
		public int RelPoints;
		public TemplateFormat Format;
		public bool HasFrame;
		public bool Unpacked;
		public bool HasPattern;
		public PatternType Pattern;
	}
}
