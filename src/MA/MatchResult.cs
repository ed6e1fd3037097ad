/*
 * Holds the details of one comparison: both fingers, the similarity, each finger's center point,
 * an angle and the matched minutia pairs.
 */
using System;
namespace PELRIMEX.FPSDK.MA
{
	[Serializable]
	public struct MatchResult
	{
		public FingerType Finger1;
		public FingerType Finger2;
		public byte Similarity;
		public System.Drawing.Point Finger1Center;
		public System.Drawing.Point Finger2Center;
		public int Angle;
		public MinutiaPair[] MatchedMinutiaPairs;
	}
}
