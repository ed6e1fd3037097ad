/*
 * Lets an SDK exception expose an integer error code.
 */
namespace PELRIMEX.FPSDK
{
	public interface IFPSDKException
	{
		int ErrorCode
		{
			get;
		}
	}
}
