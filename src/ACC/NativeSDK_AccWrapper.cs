using PELRIMEX.FPSDK;
using PELRIMEX.FPSDK.Implementation;
using System;
using System.Runtime.InteropServices;

namespace PELRIMEX.FPSDK.ACC
{
    /// <summary>
    /// Wrapper for native methods
    /// </summary>
    public class NativeSDK_AccWrapper
    {
        /// <summary>
        /// This function initializes the accelerator with the maximum gallery size and the number of threads.
        /// </summary>
        [DllImport("fpSDK_ACC", EntryPoint = "initSDK_ACC", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr initSDK(Int32 maxgallery, Int32 threads);

        /// <summary>
        /// This function releases resources previously allocated by \see initSDK function. 
        /// After calling this function, the handle becomes unusable and the client's behavior using this handle is undefined. 
        /// </summary>
        [DllImport("fpSDK_ACC", EntryPoint = "closeSDK_ACC", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void closeSDK(IntPtr hHandle);


        /// <summary>
        /// Obtains accelerator template
        /// </summary>
        [DllImport("fpSDK_ACC", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 build(IntPtr hHandle, byte[] Template, out IntPtr AccTemplate, out Int32 Size);

        /// <summary>
        /// validates the specified template
        /// </summary>
        [DllImport("fpSDK_ACC", CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 validate(IntPtr hHandle, byte[] Template, [MarshalAs(UnmanagedType.U1)]bool FullCheck, [MarshalAs(UnmanagedType.U1)]out bool Result);

        /// <summary>
        /// Allocates memory for an template for future operations
        /// </summary>
        /// <param name="hHandle">handle obtained by calling \see initSDK function</param>
        /// <param name="Size">number bytes to allocate</param>
        /// <param name="Template">returned, the pointer to the allocated memory</param>
        [DllImport("fpSDK_ACC", CallingConvention = CallingConvention.Cdecl)]
        [System.ComponentModel.Description("Frees memory allocated by process functions")]
        internal static extern Int32 allocateAccelerator(IntPtr hHandle, Int32 Size, out IntPtr Template);

        /// <summary>
        /// Frees memory buffer previously allocated by \see allocateAccelerator native method
        /// </summary>
        /// <param name="hHandle">handle obtained by calling \see initSDK function</param>
        /// <param name="Template">pointer to the memory to be freed</param>
        [DllImport("fpSDK_ACC", CallingConvention = CallingConvention.Cdecl)]
        [System.ComponentModel.Description("Frees memory allocated by process functions")]
        internal static extern void freeAccelerator(IntPtr hHandle, IntPtr Template);


        /// <summary>
        /// performs the identification (1:N).
        /// </summary>
        /// <param name="hHandle">handle obtained by calling \see initSDK function</param>
        /// <param name="Params">search parameters</param>
        /// <param name="Template">template with fingerprint</param>
        /// <param name="Gallery">list of templates with fingerprints</param>
        /// <param name="GallerySize">size of the gallery</param>
        /// <param name="Results">array of results</param>
        [DllImport("fpSDK_ACC", EntryPoint = "identify", CallingConvention = CallingConvention.Cdecl)]
        [System.ComponentModel.Description("Frees memory allocated by process functions")]
        internal static extern Int32 Identify(IntPtr hHandle, ref AcceleratorSearchParams Params, byte[] Template, IntPtr[] Gallery, Int32 GallerySize, [In, Out, MarshalAs(UnmanagedType.LPArray)] RL[] Results, ref Int32 RlSize);

    }
}
