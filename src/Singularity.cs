using System;
namespace PELRIMEX.FPSDK
{
	/// <summary>
	/// One singular point at image coordinates.
	/// </summary>
	[Serializable]
	public struct Singularity
	{
		public int X;
		public int Y;
		public SingularityType Type;
	}
}
