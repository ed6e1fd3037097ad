using System;
namespace PELRIMEX.FPSDK
{
	/// <summary>
	/// Thrown for a native status other than 0.
	/// </summary>
	public class FPSDKException : Exception, IFPSDKException
	{
		public FPSDKException(int ErrorCode) : base("FPSDK call failed with status " + ErrorCode)
		{
			this.ErrorCode = ErrorCode;
		}

		public int ErrorCode
		{
			get;
			private set;
		}

		public static void CheckResult(int Result)
		{
			if (Result != 0)
			{
				throw new FPSDKException(Result);
			}
		}
	}
}
