/*
 * Binds the native fpSDK_TI library's entry points for listing and choosing algorithms, opening
 * and closing a handle, and reading template details. initSDK_TI returns an IntPtr handle; every
 * reading call takes it as the first argument, and closeSDK_TI releases it. Each reading call
 * returns an int status and hands its results back through out or ref parameters, or through
 * arrays the caller supplies.
 */
using PELRIMEX.FPSDK.IP;
using System;
using System.Runtime.InteropServices;
using System.Text;
namespace PELRIMEX.FPSDK.TI
{
	public class NativeSDK_TIWrapper
	{
		[DllImport("fpSDK_TI", EntryPoint = "getAlgorithmCount_TI")]
		internal static extern int getAlgorithmCount_TI(out uint count);

		/// <summary>
		/// The caller passes a StringBuilder and its capacity in length; because length is passed
		/// by ref, the native side can report a length back.
		/// </summary>
		[DllImport("fpSDK_TI", EntryPoint = "getAlgorithm_TI", CharSet = CharSet.Ansi)]
		internal static extern int getAlgorithm_TI(uint index, StringBuilder algorithm, ref uint length);

		[DllImport("fpSDK_TI", EntryPoint = "getDefaultAlgorithm_TI", CharSet = CharSet.Ansi)]
		internal static extern int getDefaultAlgorithm_TI(StringBuilder defaultAlgorithm, ref uint length);

		/// <summary>
		/// CharSet.Ansi marshals the algorithm ID as a narrow, single-byte-character string.
		/// </summary>
		[DllImport("fpSDK_TI", EntryPoint = "initSDK_TI", CharSet = CharSet.Ansi)]
		internal static extern IntPtr initSDK_TI(string AlgorithmID);

		[DllImport("fpSDK_TI", EntryPoint = "closeSDK_TI")]
		internal static extern void closeSDK_TI(IntPtr hHandle);

		/// <summary>
		/// The finger index is an int here and in the next two calls, while getMinutiae and the
		/// calls after it take a uint fIndex.
		/// </summary>
		[DllImport("fpSDK_TI", EntryPoint = "getQuality")]
		internal static extern int getQuality(IntPtr hHandle, byte[] pTempl, int FingerIndex, out byte quality);

		/// <summary>
		/// Fills TemplateInfoInternal, whose fields are raw uints and separate version parts rather
		/// than the public TemplateInfo shape.
		/// </summary>
		[DllImport("fpSDK_TI", EntryPoint = "getTemplateInfo")]
		internal static extern int getTemplateInfo(IntPtr hHandle, byte[] pTempl, int FingerIndex, out TemplateInfoInternal info);

		[DllImport("fpSDK_TI", EntryPoint = "getNFingers")]
		internal static extern int getNFingers(IntPtr hHandle, byte[] pTempl, out int nFingers);

		/// <summary>
		/// numMinutiae is passed by ref, so it carries a count both in and out. [In][Out] marshals
		/// the minutiae array's contents in both directions, so the caller must allocate the array;
		/// its declared SizeConst is 256.
		/// </summary>
		[DllImport("fpSDK_TI", EntryPoint = "getMinutiae")]
		internal static extern int getMinutiae(IntPtr hHandle, byte[] pTemplate, uint fIndex, ref uint numMinutiae, [In][Out][MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] Minutiae[] minutiae);

		/// <summary>
		/// Works like getMinutiae: a ref count, a caller-allocated array declared with SizeConst
		/// 16, and the pattern returned through out.
		/// </summary>
		[DllImport("fpSDK_TI", EntryPoint = "getSingularity")]
		internal static extern int getSingularity(IntPtr hHandle, byte[] pTemplate, uint fIndex, ref uint numSingularity, [In][Out][MarshalAs(UnmanagedType.LPArray, SizeConst = 16)] Singularity[] singularity, out PatternType pattern);

		/// <summary>
		/// The area array is filled in place and no length is passed, so the caller must size it
		/// before the call.
		/// </summary>
		[DllImport("fpSDK_TI", EntryPoint = "getArea")]
		internal static extern int getArea(IntPtr hHandle, byte[] pTemplate, uint fIndex, [In][Out] byte[] area);

		/// <summary>
		/// cutFrame is passed by ref, so a FrameInternal value goes in and the native result comes
		/// back in the same variable.
		/// </summary>
		[DllImport("fpSDK_TI", EntryPoint = "getFrame")]
		internal static extern int getFrame(IntPtr hHandle, byte[] pTemplate, uint fIndex, ref FrameInternal cutFrame);
	}
}
