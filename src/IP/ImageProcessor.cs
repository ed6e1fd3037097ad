/*
 * Wraps a native fingerprint image-processing engine whose functions are bound by name, through
 * DynamicDelegateBuilder, from a wrapper type: NativeSDK_IPWrapper unless a NativeLibrary supplies
 * another. The constructor binds the functions and opens a native handle, and every instance
 * method passes that handle back. Process pins the caller's image arrays, sends them with callback
 * delegates held by an IPCallback, then copies the native template into a managed array and frees
 * the native one. Split and Join convert between one multi-finger template and an array of
 * TemplateHolder records. Dispose, which the finalizer also calls, closes the handle once and
 * zeroes it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using PELRIMEX.FPSDK.Implementation;

namespace PELRIMEX.FPSDK.IP
{
    /// <summary>
    /// This class creates biometric templates from finger images and splits or joins them.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class ImageProcessor : IImageProcessor, IDisposable
    {
        /// <summary>
        /// Destructor
        /// </summary>
        ~ImageProcessor()
        {
            // Because Dispose zeroes m_Handle, an explicit Dispose followed later by this
            // finalizer closes the native handle only once.
            Dispose();
        }

        #region --> Native Methods

        /// <summary>
        /// The empty default is passed straight to the native init unchanged; the constructor
        /// forwards its own AlgorithmID through this parameter.
        /// </summary>
        private delegate IntPtr initSDK_IP_Delegate(string AlgorithmID = "");

        private initSDK_IP_Delegate _initSDK_IP;

        private delegate void closeSDK_IP_Delegate(IntPtr hHandle);

        private closeSDK_IP_Delegate _closeSDK_IP;

        /// <summary>
        /// One CaptureData per finger goes in, and the template pointer, size and overall quality
        /// come out; resultingFrames may be null, and the four callbacks are invoked by the native
        /// side during the call.
        /// </summary>
        private delegate Int32 process_Delegate(IntPtr hHandle, Int32 numFingers, CaptureData[] data, out IntPtr template, out Int32 size, out byte quality, Int32 MaxWidth, Int32 MaxHeight, FrameInternal[] resultingFrames, OnPreprocessingCompleteInternalDelegate P1, OnQualityCheckCompleteInternalDelegate P2, OnProcessingCompleteInternalDelegate P3, OnSkeletonCompleteInternalDelegate P4);

        private process_Delegate _process;

        /// <summary>
        /// On success, sliced points to a contiguous native block of numSliced TemplateHolder
        /// structs, which Split walks and then releases with _freeHolder.
        /// </summary>
        private delegate Int32 sliceTemplate_Delegate(IntPtr hHandle, byte[] template, out IntPtr sliced, out uint numSliced);

        private sliceTemplate_Delegate _sliceTemplate;

        private delegate Int32 glueTemplates_Delegate(IntPtr hHandle, TemplateHolder[] pTemplates, Int32 numTemplates, out IntPtr pTemplate, out UInt32 size);

        private glueTemplates_Delegate _glueTemplates;

        private delegate void free_Delegate(IntPtr hHandle, IntPtr pointer);

        /// <summary>
        /// Both free fields share one delegate shape but are bound to different exports: this one
        /// releases template buffers in CopyTemplate, the next the TemplateHolder block in Split.
        /// </summary>
        private free_Delegate _freeTemplate;

        private free_Delegate _freeHolder;

        /// <summary>
        /// These three are bound inside the static GetAlgorithms on every call rather than stored,
        /// since that method runs without an instance.
        /// </summary>
        private delegate int getAlgorithmCount_Delegate(out uint count);
        private delegate int getAlgorithm_Delegate(uint index, StringBuilder algorithm, ref uint length);
        private delegate int getDefaultAlgorithm_Delegate(StringBuilder defaultAlgorithm, ref uint length);

        /// <summary>
        /// Initialize native methods for wrapper
        /// </summary>
        /// <param name="nativeWrapper"></param>
        private void InitNativeMethods(Type nativeWrapper)
        {
            // Delegate.CreateDelegate fails when a name is absent from the wrapper, so a wrapper
            // lacking any of these exports makes the constructor throw before a native handle
            // exists.
            _initSDK_IP = DynamicDelegateBuilder.GetMethod<initSDK_IP_Delegate>(nativeWrapper, "initSDK_IP");
            _closeSDK_IP = DynamicDelegateBuilder.GetMethod<closeSDK_IP_Delegate>(nativeWrapper, "closeSDK_IP");
            _process = DynamicDelegateBuilder.GetMethod<process_Delegate>(nativeWrapper, "process");
            _sliceTemplate = DynamicDelegateBuilder.GetMethod<sliceTemplate_Delegate>(nativeWrapper, "sliceTemplate");
            _glueTemplates = DynamicDelegateBuilder.GetMethod<glueTemplates_Delegate>(nativeWrapper, "glueTemplates");
            _freeTemplate = DynamicDelegateBuilder.GetMethod<free_Delegate>(nativeWrapper, "freeTemplate");
            _freeHolder = DynamicDelegateBuilder.GetMethod<free_Delegate>(nativeWrapper, "freeHolder");
        }
        #endregion

        /// <summary>
        /// Lists the algorithm IDs of the native library and its default one.
        /// </summary>
        public static string[] GetAlgorithms(out string DefaultAlgorithm, NativeLibrary NativeWrapper = null)
        {
            // Uses the same fallback as the constructor, so the listed IDs come from the library
            // an engine would actually open.
            var NativeType = NativeWrapper != null ? NativeWrapper.Wrapper : typeof(NativeSDK_IPWrapper);
            var _getAlgorithmCount = DynamicDelegateBuilder.GetMethod<getAlgorithmCount_Delegate>(NativeType, "getAlgorithmCount_IP");
            var _getAlgorithm = DynamicDelegateBuilder.GetMethod<getAlgorithm_Delegate>(NativeType, "getAlgorithm_IP");
            var _getDefaultAlg = DynamicDelegateBuilder.GetMethod<getDefaultAlgorithm_Delegate>(NativeType, "getDefaultAlgorithm_IP");
            uint count = 0;

            FPSDKException.CheckResult(_getAlgorithmCount(out count));
            // A count of zero gives an empty array and skips the loop, but the default algorithm
            // is still queried.
            string[] array = new string[count];
            // One 65-character buffer is reused for every ID and for the default, so each ToString
            // must run before the next call overwrites it.
            StringBuilder defaultAlg = new StringBuilder(65);
            uint length = 0;
            // get all algorithms
            for (uint i = 0; i < count; ++i)
            {
                // length is passed by ref and may be rewritten by the native call, so it is reset
                // to the full capacity before each request.
                length = (uint)defaultAlg.Capacity;
                FPSDKException.CheckResult(_getAlgorithm(i, defaultAlg, ref length));
                array[i] = defaultAlg.ToString();
            }

            // get default algorithm
            length = (uint)defaultAlg.Capacity;
            FPSDKException.CheckResult(_getDefaultAlg(defaultAlg, ref length));
            DefaultAlgorithm = defaultAlg.ToString();
            return array;
        }

        /// <summary>
        /// Zero means not opened or already closed; Dispose and the constructor rely on this.
        /// </summary>
        internal IntPtr m_Handle = IntPtr.Zero;

        /// <summary>
        /// Creates the image processing engine with the specified algorithm
        /// </summary>
        /// <param name="AlgorithmID">algorithm ID, empty string to use default algorithm</param>
        /// <param name="NativeWrapper">native library to use, null for the default one</param>
        public ImageProcessor(string AlgorithmID = "", NativeLibrary NativeWrapper = null)
        {
            // Binding must come first because the very next step calls _initSDK_IP.
            InitNativeMethods(NativeWrapper != null ? NativeWrapper.Wrapper : typeof(NativeSDK_IPWrapper));

            var res = _initSDK_IP(AlgorithmID);

            // A zero handle becomes CheckResult(-1), an FPSDKException with code -1, which the
            // tests expect for unknown algorithm IDs; m_Handle then stays zero, so the finalizer's
            // Dispose does nothing.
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
            // The guard makes repeated Dispose calls harmless and keeps _closeSDK_IP from
            // receiving a zero handle.
            if (m_Handle != IntPtr.Zero)
            {
                _closeSDK_IP(m_Handle);
                m_Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Creates a template from the images using default parameters.
        /// </summary>
        public byte[] Process(InputImage[] Images, out byte Quality)
        {
            // A new ProcessParams has both limits at 0, which sets no frame limit.
            return Process(Images, out Quality, new ProcessParams(), null, null, null, null, null);
        }

        /// <summary>
        /// Creates a template from the images.
        /// </summary>
        public byte[] Process(InputImage[] Images, out byte Quality, ProcessParams ProcessParams)
        {
            return Process(Images, out Quality, ProcessParams, null, null, null, null, null);
        }

        /// <summary>
        /// Creates a template from the images, calling back after each processing step.
        /// </summary>
        public byte[] Process(InputImage[] Images, out byte Quality, ProcessParams ProcessParams, [Optional] OnPreprocessingCompleteDelegate OnPreprocessingComplete, [Optional] OnQualityCheckCompleteDelegate OnQualityCheckComplete, [Optional] OnProcessingCompleteDelegate OnProcessingComplete, [Optional] OnSkeletonCompleteDelegate OnSkeletonComplete)
        {
            return Process(Images, out Quality, ProcessParams, null, OnPreprocessingComplete, OnQualityCheckComplete, OnProcessingComplete, OnSkeletonComplete);
        }

        /// <summary>
        /// Creates a template from the images, calling back after each processing step.
        /// </summary>
        /// <param name="Images">one image for each finger</param>
        /// <param name="Quality">template quality</param>
        /// <param name="ProcessParams">the largest frame to keep</param>
        /// <param name="ResultingFrames">receives the frame of each image, null if not needed</param>
        /// <returns>template</returns>
        public byte[] Process(InputImage[] Images, out byte Quality, ProcessParams ProcessParams, Rectangle[] ResultingFrames, [Optional] OnPreprocessingCompleteDelegate OnPreprocessingComplete, [Optional] OnQualityCheckCompleteDelegate OnQualityCheckComplete, [Optional] OnProcessingCompleteDelegate OnProcessingComplete, [Optional] OnSkeletonCompleteDelegate OnSkeletonComplete)
        {
            CaptureData[] data = new CaptureData[Images.Length];
            // Handles stay unallocated until filled, so if a later pin or step throws, Unpin frees
            // only those already made.
            GCHandle[] pins = new GCHandle[Images.Length];
            try
            {
                for (int i = 0; i < Images.Length; ++i)
                {
                    // Pinning fixes each image array in memory so the address handed to native
                    // code stays valid for the whole call.
                    pins[i] = GCHandle.Alloc(Images[i].Image, GCHandleType.Pinned);
                    data[i].numFinger = (uint)Images[i].Finger;
                    data[i].data = pins[i].AddrOfPinnedObject();
                }

                // The callback object holds the delegates that the native side calls, so it is
                // kept alive until process returns.
                IPCallback callback = new IPCallback(OnPreprocessingComplete, OnQualityCheckComplete, OnProcessingComplete, OnSkeletonComplete, m_Handle);
                // Frames are requested only when the caller wants them; otherwise native receives
                // null.
                FrameInternal[] frames = ResultingFrames != null ? new FrameInternal[Images.Length] : null;
                IntPtr template;
                int size;

                // Each callback argument is a method of the IPCallback instance, which forwards to
                // the caller's delegates and passes null ones through as they stand.
                int rc = _process(m_Handle, Images.Length, data, out template, out size, out Quality, ProcessParams.MaxWidth, ProcessParams.MaxHeight, frames, callback.OnPreprocessingComplete, callback.OnQualityCheckComplete, callback.OnProcessingComplete, callback.OnSkeletonComplete);
                GC.KeepAlive(callback);
                // The status is checked only after the callbacks are released; a callback
                // returning false yields a nonzero status (the tests expect -6), and the throw
                // here comes before any frame is copied out.
                FPSDKException.CheckResult(rc);

                // ResultingFrames needs at least Images.Length slots: two images fill indices 0
                // and 1.
                for (int i = 0; frames != null && i < frames.Length; ++i)
                {
                    ResultingFrames[i] = frames[i].ToRectangle();
                }
                return CopyTemplate(template, size);
            }
            finally
            {
                // Runs on success and on throw alike, so no image stays pinned after Process
                // returns.
                Unpin(pins);
            }
        }

        /// <summary>
        /// Splits a template into one template for each finger.
        /// </summary>
        /// <param name="Template">template to split</param>
        /// <returns>single-finger templates</returns>
        public Template[] Split(Template Template)
        {
            IntPtr sliced;
            uint numSliced;
            // Only Template.Data is sent; the Finger and Quality of the input do not affect the
            // result.
            FPSDKException.CheckResult(_sliceTemplate(m_Handle, Template.Data, out sliced, out numSliced));

            Template[] templates = new Template[numSliced];
            // Holders are read with this stride, so holder i sits at sliced + i × holderSize; with
            // 2 holders, offsets 0 and holderSize.
            int holderSize = Marshal.SizeOf(typeof(TemplateHolder));
            for (int i = 0; i < numSliced; ++i)
            {
                TemplateHolder holder = (TemplateHolder)Marshal.PtrToStructure(IntPtr.Add(sliced, i * holderSize), typeof(TemplateHolder));
                templates[i].Data = new byte[holder.size];
                // Each holder's bytes are copied into a fresh managed array, so the result stays
                // valid after the native block is freed below.
                Marshal.Copy(holder.pTemplate, templates[i].Data, 0, (int)holder.size);
                templates[i].Finger = (FingerType)holder.numFinger;
                templates[i].Quality = holder.quality;
            }
            // Freed only after every holder has been read, since the copies above point into this
            // block.
            _freeHolder(m_Handle, sliced);
            return templates;
        }

        /// <summary>
        /// Joins templates into one.
        /// </summary>
        /// <param name="Templates">templates to join, at least one not empty</param>
        /// <returns>joined template</returns>
        public Template Join(Template[] Templates)
        {
            TemplateHolder[] holders = new TemplateHolder[Templates.Length];
            GCHandle[] pins = new GCHandle[Templates.Length];
            try
            {
                for (int i = 0; i < Templates.Length; ++i)
                {
                    // Same pinning as Process: glueTemplates reads each template through the
                    // pinned address, and the finally block releases the pins.
                    pins[i] = GCHandle.Alloc(Templates[i].Data, GCHandleType.Pinned);
                    holders[i].pTemplate = pins[i].AddrOfPinnedObject();
                    holders[i].numFinger = (uint)Templates[i].Finger;
                    holders[i].size = (uint)Templates[i].Data.Length;
                    holders[i].quality = Templates[i].Quality;
                }

                IntPtr glued;
                uint size;
                FPSDKException.CheckResult(_glueTemplates(m_Handle, holders, Templates.Length, out glued, out size));
                // The joined Finger is kept only for a single input and is otherwise Unknown;
                // Quality is the lowest input quality, e.g. parts of quality 70 and 40 give 40,
                // and Min throws on an empty array.
                return new Template()
                {
                    Data = CopyTemplate(glued, (int)size),
                    Finger = Templates.Length == 1 ? Templates[0].Finger : FingerType.Unknown,
                    Quality = Templates.Min(t => t.Quality)
                };
            }
            finally
            {
                Unpin(pins);
            }
        }

        /// <summary>
        /// Copies a native template into a managed array and frees the native one.
        /// </summary>
        private byte[] CopyTemplate(IntPtr template, int size)
        {
            // The native buffer is freed right after copying, so the pointer passed in must not be
            // used once this returns.
            byte[] result = new byte[size];
            Marshal.Copy(template, result, 0, size);
            _freeTemplate(m_Handle, template);
            return result;
        }

        /// <summary>
        /// The IsAllocated check skips handles never filled when pinning stopped partway through.
        /// </summary>
        private static void Unpin(GCHandle[] pins)
        {
            foreach (GCHandle pin in pins)
            {
                if (pin.IsAllocated)
                {
                    pin.Free();
                }
            }
        }
        #endregion
    }
}
