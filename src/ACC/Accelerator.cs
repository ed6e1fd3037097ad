using System;
using System.Runtime.InteropServices;
using PELRIMEX.FPSDK.Implementation;

namespace PELRIMEX.FPSDK.ACC
{
    /// <summary>
    /// This class builds accelerator templates and searches a gallery of them (1:N).
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class Accelerator : IAccelerator, IDisposable
    {
        /// <summary>
        /// Destructor
        /// </summary>
        ~Accelerator()
        {
            Dispose();
        }

        internal IntPtr m_Handle = IntPtr.Zero;

        /// <summary>
        /// Creates the accelerator
        /// </summary>
        /// <param name="MaxGallery">the largest gallery that Identify accepts</param>
        /// <param name="Threads">number of threads to search with</param>
        public Accelerator(int MaxGallery, int Threads)
        {
            var res = NativeSDK_AccWrapper.initSDK(MaxGallery, Threads);

            if (Handle.InvalidHandle == res)
            {
                FPSDKException.CheckResult(-1);
            }
            m_Handle = res;
        }

        #region Members
        /// <summary>
        /// Dispose the object
        /// </summary>
        public void Dispose()
        {
            if (m_Handle != IntPtr.Zero)
            {
                NativeSDK_AccWrapper.closeSDK(m_Handle);
                m_Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Builds the accelerator template of a template.
        /// </summary>
        /// <param name="Template">template created by the image processing module</param>
        /// <returns>accelerator template</returns>
        public byte[] Build(byte[] Template)
        {
            IntPtr accTemplate;
            int size;
            FPSDKException.CheckResult(NativeSDK_AccWrapper.build(m_Handle, Template, out accTemplate, out size));

            byte[] result = new byte[size];
            Marshal.Copy(accTemplate, result, 0, size);
            NativeSDK_AccWrapper.freeAccelerator(m_Handle, accTemplate);
            return result;
        }

        /// <summary>
        /// Checks an accelerator template.
        /// </summary>
        /// <param name="AccelatorTemplate">accelerator template</param>
        /// <param name="FullCheck">checks the content as well as the layout</param>
        /// <returns>true when the accelerator template is valid</returns>
        public bool Validate(byte[] AccelatorTemplate, bool FullCheck)
        {
            bool result;
            FPSDKException.CheckResult(NativeSDK_AccWrapper.validate(m_Handle, AccelatorTemplate, FullCheck, out result));
            return result;
        }

        /// <summary>
        /// Searches the gallery for the template (1:N).
        /// </summary>
        /// <param name="Params">search parameters</param>
        /// <param name="Template">template to search for</param>
        /// <param name="Gallery">accelerator templates, each in memory from AllocateAccelerator</param>
        /// <param name="ResultCount">the most results wanted; returns how many were found</param>
        /// <returns>best results, highest score first</returns>
        public RL[] Identify(AcceleratorSearchParams Params, byte[] Template, IntPtr[] Gallery, ref int ResultCount)
        {
            RL[] results = new RL[ResultCount];
            FPSDKException.CheckResult(NativeSDK_AccWrapper.Identify(m_Handle, ref Params, Template, Gallery, Gallery.Length, results, ref ResultCount));

            Array.Resize(ref results, ResultCount);
            return results;
        }

        /// <summary>
        /// Allocates native memory for an accelerator template of the gallery.
        /// </summary>
        /// <param name="Size">number of bytes</param>
        /// <returns>pointer to the memory</returns>
        public IntPtr AllocateAccelerator(int Size)
        {
            IntPtr accTemplate;
            FPSDKException.CheckResult(NativeSDK_AccWrapper.allocateAccelerator(m_Handle, Size, out accTemplate));
            return accTemplate;
        }

        /// <summary>
        /// Frees memory allocated by AllocateAccelerator.
        /// </summary>
        /// <param name="pAccTemplate">pointer to the memory</param>
        public void FreeAccelerator(IntPtr pAccTemplate)
        {
            NativeSDK_AccWrapper.freeAccelerator(m_Handle, pAccTemplate);
        }
        #endregion
    }
}
