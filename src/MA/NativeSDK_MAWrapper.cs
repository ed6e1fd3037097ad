using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PELRIMEX.FPSDK.MA
{
    /// <summary>
    /// Native method declarations
    /// </summary>
    public class NativeSDK_MAWrapper
    {
        /// <summary>
        /// Returns the number of algorithms supported in the shared library
        /// </summary>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 getAlgorithmCount_MA(out UInt32 count);

        /// <summary>
        /// Returns algorithm ID with the specified index.
        /// Call getAlgorithmCount_MA prior to this function to determine the maximum value
        /// of algorithm index accepted by this function.
        /// </summary>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern Int32 getAlgorithm_MA(UInt32 index, StringBuilder algorithm, ref UInt32 length);

        /// <summary>
        /// Returns default algorithm ID. Construct MA object without algorithm ID to use default algorithm.
        /// </summary>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern Int32 getDefaultAlgorithm_MA(StringBuilder defaultAlgorithm, ref UInt32 length);

        /// <summary>
        /// This function creates the native algorithm implementation to perform template matching.
        /// </summary>
        /// <param name="AlgorithmID">
        /// parameter indicated the algorithm ID. Pass empty string to use default algorithm. 
        /// </param>
        /// <returns>
        /// handle created
        /// </returns>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern IntPtr initSDK_MA(string AlgorithmID);

        /// <summary>
        /// This function frees native implementation.
        /// Using SDK object after calling this function is not allowed 
        /// </summary>
        /// <param name="hHandle">handle created by initSDK_MA function</param>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void closeSDK_MA(IntPtr hHandle);

        /// <summary>
        /// This function matches two templates and returns similarity. 
        /// If the Template is captured without the hints of skeleton indicating the center of finger
        /// the match results are unpredictable.
        /// The similarity is between 0 and 100, where higher values mean greater probability that the 
        /// templates belong to the same finger of the same person.
        /// </summary>
        /// <param name="hHandle">handle created by initSDK_MA function</param>
        /// <param name="pTempl1">first template</param>
        /// <param name="pTempl2">second template</param>
        /// <param name="searchParams">see definition of SearchParams</param>
        /// <param name="similarity">matching score (similarity)</param>
        /// <param name="numMatched">number of matched minutiae</param>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 match(IntPtr hHandle, byte[] pTempl1, byte[] pTempl2, ref SearchParams searchParams, out byte similarity, out Int32 numMatched);

        /// <summary>
        /// This function matches two templates and determines the similarity between them. 
        /// If the Template is captured without the hints of skeleton indicating the center of finger the 
        /// match results are unpredictable.
        /// The similarity is between 0 and 100, where higher values mean greater probability that the 
        /// templates belong to the same finger of the same person.
        /// </summary>
        /// <param name="hHandle">handle created by initSDK_MA function</param>
        /// <param name="pTempl1">first template</param>
        /// <param name="finger1">hand and finger to be read from first template</param>
        /// <param name="pTempl2">second template</param>
        /// <param name="finger2">hand and finger to be read from second template</param>
        /// <param name="searchParams">see definition of SearchParams</param>
        /// <param name="similarity">matching score (similarity)</param>
        /// <param name="matchResult">result of matching</param>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 detailedMatch(IntPtr hHandle, byte[] pTempl1, UInt32 finger1, byte[] pTempl2, UInt32 finger2, ref SearchParams searchParams, out byte similarity, out MatchResultInternal matchResult);

        /// <summary>
        /// Stores pTempl in the handle for later matchEx calls on the same handle.
        /// </summary>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 loadTemplate(IntPtr hHandle, byte[] pTempl);

        /// <summary>
        /// Matches pTempl2 against the template last stored by loadTemplate on this handle.
        /// </summary>
        [DllImport("fpSDK_MA", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 matchEx(IntPtr hHandle, byte[] pTempl2, ref SearchParams searchParams, out byte similarity, out Int32 numMatched);
    }
}
