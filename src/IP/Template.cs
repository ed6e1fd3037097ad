/*
 * Holds one template's bytes with its finger and quality; Split returns these and Join takes them.
 */
using System;
namespace PELRIMEX.FPSDK.IP
{
	[Serializable]
	public struct Template
	{
		public byte[] Data;
		public FingerType Finger;
		public byte Quality;
	}
}
