/*
 * Pairs an integer index with an integer score; Identify returns an array of these.
 */
using System;
namespace PELRIMEX.FPSDK.ACC
{
	[Serializable]
	public struct RL
	{
		public int Index;
		public int Score;
	}
}
