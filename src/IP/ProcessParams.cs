using System;
namespace PELRIMEX.FPSDK.IP
{
	/// <summary>
	/// The largest frame that process keeps; 0 sets no limit.
	/// </summary>
	[Serializable]
	public struct ProcessParams
	{
		public int MaxWidth;
		public int MaxHeight;
	}
}
