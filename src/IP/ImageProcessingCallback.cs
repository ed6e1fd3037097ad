/*
 * IPCallback adapts user callbacks into delegates with the signatures the native processing
 * function takes. Each non-null user callback gets a matching internal wrapper, exposed through a
 * public field; a null user callback leaves that field null. The wrappers turn native data into
 * managed values before calling the user: frames become Rectangles, singularity arrays are trimmed
 * to their count, and skeleton buffers are copied and then freed through the stored SDK handle.
 */
using PELRIMEX.FPSDK.ACC;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace PELRIMEX.FPSDK.IP
{
    /// <summary>
    /// Native frame with inclusive edge coordinates; the sequential layout with 4-byte packing must
    /// match the native struct field for field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    struct FrameInternal
    {
        public Int32 Left;
        public Int32 Right;
        public Int32 Top;
        public Int32 Bottom;
        public Rectangle ToRectangle()
        {
            // Edges are inclusive, so one is added: Left 10 and Right 19 give a width of 10.
            return new Rectangle(new Point(Left, Top), new Size(Right - Left + 1, Bottom - Top + 1));
        }
    }


    internal class IPCallback
    {
        private OnPreprocessingCompleteDelegate OnPreprocessingCompleteCallback;
        private OnQualityCheckCompleteDelegate OnQualityCheckCompleteCallback;
        private OnProcessingCompleteDelegate OnProcessingCompleteCallback;
        private OnSkeletonCompleteDelegate OnSkeletonCompleteCallback;

        /// <summary>
        /// The types of these fields match the native process callback parameters.
        /// </summary>
        public OnPreprocessingCompleteInternalDelegate OnPreprocessingComplete;
        public OnQualityCheckCompleteInternalDelegate OnQualityCheckComplete;
        public OnProcessingCompleteInternalDelegate OnProcessingComplete;
        public OnSkeletonCompleteInternalDelegate OnSkeletonComplete;

        /// <summary>
        /// Stays zero unless the constructor taking a handle is used; the skeleton wrapper needs
        /// it.
        /// </summary>
        private IntPtr sdkHandle;

        public IPCallback(OnPreprocessingCompleteDelegate OnPreprocessingComplete, OnQualityCheckCompleteDelegate OnQualityCheckComplete, OnProcessingCompleteDelegate OnProcessingComplete, OnSkeletonCompleteDelegate OnSkeletonComplete)
        {
            OnPreprocessingCompleteCallback = OnPreprocessingComplete;
            OnQualityCheckCompleteCallback = OnQualityCheckComplete;
            OnProcessingCompleteCallback = OnProcessingComplete;
            OnSkeletonCompleteCallback = OnSkeletonComplete;
            // A null wrapper is stored for a null user callback, so the internal method is never
            // reached with a null target.
            this.OnPreprocessingComplete = ((OnPreprocessingCompleteCallback == null) ? null : new OnPreprocessingCompleteInternalDelegate(OnPreprocessingCompleteInternal));
            this.OnQualityCheckComplete = ((OnQualityCheckCompleteCallback == null) ? null : new OnQualityCheckCompleteInternalDelegate(OnQualityCheckCompleteInternal));
            this.OnProcessingComplete = ((OnProcessingCompleteCallback == null) ? null : new OnProcessingCompleteInternalDelegate(OnProcessingCompleteInternal));
            this.OnSkeletonComplete = ((OnSkeletonCompleteCallback == null) ? null : new OnSkeletonCompleteInternalDelegate(OnSkeletonCompleteInternal));
        }

        /// <summary>
        /// Use this overload whenever a skeleton callback is given, so that freeSkeleton receives a
        /// real handle.
        /// </summary>
        public IPCallback(OnPreprocessingCompleteDelegate OnPreprocessingComplete, OnQualityCheckCompleteDelegate OnQualityCheckComplete, OnProcessingCompleteDelegate OnProcessingComplete, OnSkeletonCompleteDelegate OnSkeletonComplete, IntPtr handle) :
            this(OnPreprocessingComplete, OnQualityCheckComplete, OnProcessingComplete, OnSkeletonComplete)
        {
            sdkHandle = handle;
        }

        private bool OnPreprocessingCompleteInternal(UInt32 FingerIndex, ref FrameInternal Frame)
        {
            return OnPreprocessingCompleteCallback(FingerIndex, Frame.ToRectangle());
        }

        private bool OnQualityCheckCompleteInternal(UInt32 FingerIndex, byte Quality)
        {
            return OnQualityCheckCompleteCallback(FingerIndex, Quality);
        }

        /// <summary>
        /// The native array holds up to 16 entries; only the first numSingularity of them are
        /// passed on.
        /// </summary>
        private bool OnProcessingCompleteInternal(UInt32 FingerIndex, PatternType Pattern, int numSingularity, [MarshalAs(UnmanagedType.LPArray, SizeConst = 16)]PELRIMEX.FPSDK.Singularity[] Singularities)
        {
            Singularity[] singularities = new Singularity[numSingularity];
            Array.Copy(Singularities, singularities, numSingularity);
            return OnProcessingCompleteCallback(FingerIndex, Pattern, singularities);
        }

        private bool OnSkeletonCompleteInternal(UInt32 FingerIndex, IntPtr skeleton, Int32 size)
        {
            // The skeleton is copied into a managed array, so the user callback never sees the
            // native pointer; the native side leaves the buffer to its client, so it is freed here.
            byte[] skeletonBytes = new byte[size];
            Marshal.Copy(skeleton, skeletonBytes, 0, size);
            // Freeing comes after Marshal.Copy; reversing the two would read a released buffer.
            NativeSDK_IPWrapper.freeSkeleton(sdkHandle, skeleton);
            return OnSkeletonCompleteCallback(FingerIndex, skeletonBytes);
        }
    }
}
