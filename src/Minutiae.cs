using System;
namespace PELRIMEX.FPSDK
{
	/// <summary>
	/// One minutia at image coordinates, its angle in degrees.
	/// </summary>
	[Serializable]
	public struct Minutiae
	{
		public int X;
		public int Y;
		public int Angle;
		public MinutiaeType Type;
	}
}
