/*
 * Mirrors the native template info record field by field in default sequential order, so
 * getTemplateInfo can fill it directly; reordering the fields would misread the record.
 */
using PELRIMEX.FPSDK;
using System.Runtime.InteropServices;
namespace PELRIMEX.FPSDK.TI
{
	internal struct TemplateInfoInternal
	{
		public uint Finger;
		public uint Size;
		public uint ProductId;
		/// <summary>
		/// The version arrives as four uints here, while TemplateInfo holds it as one Version.
		/// </summary>
		public uint MajorVer;
		public uint MinorVer;
		public uint SpackNum;
		public uint BuildNum;
		public uint Quality;
		public uint CheckIntegral;
		public uint Points;
		public uint RelPoints;
		public TemplateFormat Format;
		/// <summary>
		/// UnmanagedType.Bool marshals each flag as a 4-byte integer, the same size as the uint
		/// fields around it.
		/// </summary>
		[MarshalAs(UnmanagedType.Bool)]
		public bool HasFrame;
		[MarshalAs(UnmanagedType.Bool)]
		public bool Unpacked;
		[MarshalAs(UnmanagedType.Bool)]
		public bool HasPattern;
		public PatternType Pattern;
	}
}
