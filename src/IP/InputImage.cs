/*
 * Pairs raw image bytes with the finger they show; Process takes an array of these.
 */
using System;
namespace PELRIMEX.FPSDK.IP
{
	[Serializable]
	public struct InputImage
	{
		public byte[] Image;
		public FingerType Finger;
	}
}
