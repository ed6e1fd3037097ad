using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace PELRIMEX.FPSDK.IP
{
    /// <summary>
    /// Direct imports from fpSDK_IP with cdecl; the string exports use ANSI marshalling.
    /// </summary>
    public class NativeSDK_IPWrapper
    {
        /// <summary>
        /// Returns the number of algorithms supported in the shared library
        /// </summary>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 getAlgorithmCount_IP(out UInt32 count);

        /// <summary>
        /// Returns algorithm ID with the specified index.
        /// Call getAlgorithmCount_IP prior to this function to determine the maximum value of algorithm index accepted by this function
        /// </summary>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern Int32 getAlgorithm_IP(UInt32 index, StringBuilder algorithm, ref UInt32 length);

        /// <summary>
        /// Returns default algorithm ID. Construct IP object without algorithm ID to use default algorithm
        /// </summary>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern Int32 getDefaultAlgorithm_IP(StringBuilder defaultAlgorithm, ref UInt32 length);

        /// <summary>
        /// This function creates the native algorithm implementation to perform image processing (creating a biometric template).
        /// </summary>
        /// <param name="AlgorithmID">
        /// parameter indicated the algorithm ID. Pass empty string to use default algorithm. 
        /// </param>
        /// <returns>
        /// handle created
        /// </returns>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern IntPtr initSDK_IP(string AlgorithmID);

        /// <summary>
        /// This function frees native implementation. 
        /// Using SDK object after calling this function is not allowed 
        /// </summary>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void closeSDK_IP(IntPtr hHandle);

        /// <summary>
        /// performs biometric image processing to create a single template
        /// </summary>
        /// <param name="numFingers">number of fingers to be processed. 
        /// Must be 0 to create an empty gallery image or between 1 and 2*0x1F(2*31) to created a template with fingerprint(s)</param>
        /// <param name="data">array with finger data.</param>
        /// <param name="template">resulting template</param>
        /// <param name="size">size of the template</param>
        /// <param name="quality">template quality (optional)</param>
        /// <param name="MaxWidth">maximum width of resulting template (optional)</param>
        /// <param name="MaxHeight">maximum height of the resulting template (optional)</param>
        /// <param name="resultingFrames">resulting frames for all processed fingers array (optional)</param>
        /// <param name="P1">
        /// The callback defines to function to be called after Preprocessing step of image processing performed. 
        /// You can manipulate with the cut for the processed image at this stage (optional)
        /// </param>
        /// <param name="P2">
        /// The callback defines to function to be called after Quality Check step of image processing performed. 
        /// You can manipulate with the cut for the processed image at this stage (optional)
        /// </param>
        /// <param name="P3">
        /// The callback defines to function to be called after Processing step of image processing performed.
        /// You can manipulate with the cut for the processed image at this stage (optional)
        /// </param>
        /// <param name="P4">
        /// The callback defines to function to be called after Skeleton step of image processing performed. 
        /// You can manipulate with the cut for the processed image at this stage (optional)
        /// </param>
        /// <returns></returns>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 process(IntPtr hHandle, Int32 numFingers, CaptureData[] data, out IntPtr template, out Int32 size, out byte quality, Int32 MaxWidth, Int32 MaxHeight, [In, Out, MarshalAs(UnmanagedType.LPArray)] FrameInternal[] resultingFrames, OnPreprocessingCompleteInternalDelegate P1, OnQualityCheckCompleteInternalDelegate P2, OnProcessingCompleteInternalDelegate P3, OnSkeletonCompleteInternalDelegate P4);

        /// <summary>
        /// Transforms larger template into set of smaller templates.
        /// </summary>
        /// <param name="hHandle">handle created by \see PELRIMEX.FPSDK.IP.IP object.</param>
        /// <param name="template">template to slice</param>
        /// <param name="sliced">sliced template</param>
        /// <param name="numSliced">number of templates in the sliced template</param>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 sliceTemplate(IntPtr hHandle, byte[] template, out IntPtr sliced, out uint numSliced);


        /// <summary>
        /// Combines sliced templates into one.
        /// 
        /// \warning At least one non-empty template must be supplied
        /// </summary>
        /// <param name="hHandle">handle created by \see PELRIMEX.FPSDK.IP.IP object.</param>
        /// <param name="pTemplates">array of templates provided</param>
        /// <param name="numTemplates">number of templates in the provided array</param>
        /// <param name="pTemplate">resulting glued template</param>
        /// <param name="size">resulting size of the template</param>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 glueTemplates(IntPtr hHandle, TemplateHolder[] pTemplates, Int32 numTemplates, out IntPtr pTemplate, out UInt32 size);

        /// <summary>
        /// Frees memory buffer previously allocated by process native method
        /// </summary>
        /// <param name="hHandle">handle created by \see PELRIMEX.FPSDK.IP.IP object.</param>
        /// <param name="Template">pointer to the memory to be freed</param>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl)]
        [Description("Frees memory allocated by process functions")]
        internal static extern void freeTemplate(IntPtr hHandle, IntPtr Template);


        /// <summary>
        /// Frees skeleton buffer allocated by the OnSkeletonComplete callback.
        /// 
        /// Skeleton buffer must be freed using this method, 
        /// because it was allocated by the different compiler.
        /// 
        /// <warning>Developer must free skeleton buffer by himself, as described in 
        /// OnSkeletonComplete callback description</warning>
        /// </summary>
        /// <param name="hHandle">handle created by \see PELRIMEX.FPSDK.IP.IP object.</param>
        /// <param name="pSkeleton">Pointer to the skeleton buffer passed to the OnSkeletonComplete callback.
        /// Must be freed by the function’s client</param>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl)]
        [Description("Frees memory allocated by OnSkeletonComplete callback to hold skeleton information")]
        internal static extern void freeSkeleton(IntPtr hHandle, IntPtr pSkeleton);

        /// <summary>
        /// Frees the memory allocated by sliceTemplate function.
        /// 
        /// Template must be freed by this function only.
        /// </summary>
        /// <param name="hHandle">handled created by \see PELRIMEX.FPSDK.IP.IP object.</param>
        /// <param name="pHolder"></param>
        [DllImport("fpSDK_IP", CallingConvention = CallingConvention.Cdecl)]
        [Description("Frees memory allocated by sliceTemplate")]
        internal static extern void freeHolder(IntPtr hHandle, IntPtr pHolder);
    }



}
