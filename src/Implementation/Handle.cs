using System;
namespace PELRIMEX.FPSDK.Implementation
{
	/// <summary>
	/// The value an init function returns when it fails.
	/// </summary>
	internal static class Handle
	{
		public static readonly IntPtr InvalidHandle = IntPtr.Zero;
	}
}
