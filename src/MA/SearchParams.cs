using System;
namespace PELRIMEX.FPSDK.MA
{
	/// <summary>
	/// Passed by reference to the native matcher: two 32-bit enums in this order.
	/// </summary>
	[Serializable]
	public struct SearchParams
	{
		public SearchSpeed Speed;
		public CumulativeScoreMethod ScoreMethod;

		public static SearchParams Default
		{
			get { return new SearchParams { Speed = SearchSpeed.Normal, ScoreMethod = CumulativeScoreMethod.Weighted }; }
		}
	}
}
