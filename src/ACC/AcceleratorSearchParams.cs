using System;
using PELRIMEX.FPSDK.MA;
namespace PELRIMEX.FPSDK.ACC
{
	/// <summary>
	/// Passed by reference to the native identify: two 32-bit enums in this order.
	/// </summary>
	[Serializable]
	public struct AcceleratorSearchParams
	{
		public SearchSpeed Speed;
		public CumulativeScoreMethod ScoreMethod;
	}
}
