using PELRIMEX.FPSDK.Implementation;
using PELRIMEX.FPSDK.IP;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace PELRIMEX.FPSDK.TI
{
    /// <summary>
    /// This class allows obtaining information about template previously created using ImageProcessing module.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class TemplateInformation : ITemplateInformation, IDisposable
    {
        /// <summary>
        /// Destructor
        /// </summary>
        ~TemplateInformation()
        {
            // As in the matching class, the finalizer relies on Dispose zeroing the handle so
            // cleanup runs at most once.
            Dispose();
        }

        #region --> Native Methods


        private delegate IntPtr initSDK_TI_Delegate(string AlgorithmID = "");

        private initSDK_TI_Delegate _initSDK_TI;

        private delegate void closeSDK_TI_Delegate(IntPtr hHandle);

        private closeSDK_TI_Delegate _closeSDK_TI;

        private delegate Int32 getQuality_Delegate(IntPtr hHandle, byte[] pTempl, Int32 FingerIndex, out byte quality);

        private getQuality_Delegate _getQuality;

        private delegate Int32 getTemplateInfo_Delegate(IntPtr hHandle, byte[] pTempl, Int32 FingerIndex, out TemplateInfoInternal info);

        private getTemplateInfo_Delegate _getTemplateInfo;

        private delegate Int32 getNFingers_Delegate(IntPtr hHandle, byte[] pTempl, out Int32 nFingers);

        private getNFingers_Delegate _getNFingers;

        /// <summary>
        /// The native side writes up to 256 minutiae into the caller's array and reports the real
        /// count through numMinutiae.
        /// </summary>
        private delegate Int32 getMinutiae_Delegate(IntPtr hHandle, byte[] pTemplate, UInt32 fIndex, ref UInt32 numMinutiae, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 256)] Minutiae[] minutiae);

        private getMinutiae_Delegate _getMinutiae;

        /// <summary>
        /// Up to 16 singularities are written; numSingularity reports how many are valid.
        /// </summary>
        private delegate Int32 getSingularity_Delegate(IntPtr hHandle, byte[] pTemplate, UInt32 fIndex, ref UInt32 numSingularity, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 16)] Singularity[] singularity, out PatternType pattern);

        private getSingularity_Delegate _getSingularity;

        /// <summary>
        /// The area buffer is allocated by the caller and must be large enough for the frame; see
        /// GetArea.
        /// </summary>
        private delegate int getArea_Delegate(IntPtr hHandle, byte[] pTemplate, UInt32 fIndex, [In, Out] byte[] area);

        private getArea_Delegate _getArea;

        private delegate int getFrame_Delegate(IntPtr hHandle, byte[] pTemplate, UInt32 fIndex, ref FrameInternal cutFrame);

        private getFrame_Delegate _getFrame;


        private delegate int getAlgorithmCount_Delegate(out uint count);
        private delegate int getAlgorithm_Delegate(uint index, StringBuilder algorithm, ref uint length);
        private delegate int getDefaultAlgorithm_Delegate(StringBuilder defaultAlgorithm, ref uint length);

        /// <summary>
        /// Initialize native methods for wrapper
        /// </summary>
        /// <param name="nativeWrapper"></param>
        private void InitNativeMethods(Type nativeWrapper)
        {
            _initSDK_TI = DynamicDelegateBuilder.GetMethod<initSDK_TI_Delegate>(nativeWrapper, "initSDK_TI");
            _closeSDK_TI = DynamicDelegateBuilder.GetMethod<closeSDK_TI_Delegate>(nativeWrapper, "closeSDK_TI");
            _getQuality = DynamicDelegateBuilder.GetMethod<getQuality_Delegate>(nativeWrapper, "getQuality");
            _getTemplateInfo = DynamicDelegateBuilder.GetMethod<getTemplateInfo_Delegate>(nativeWrapper, "getTemplateInfo");
            _getNFingers = DynamicDelegateBuilder.GetMethod<getNFingers_Delegate>(nativeWrapper, "getNFingers");
            _getMinutiae = DynamicDelegateBuilder.GetMethod<getMinutiae_Delegate>(nativeWrapper, "getMinutiae");
            _getSingularity = DynamicDelegateBuilder.GetMethod<getSingularity_Delegate>(nativeWrapper, "getSingularity");
            _getArea = DynamicDelegateBuilder.GetMethod<getArea_Delegate>(nativeWrapper, "getArea");
            _getFrame = DynamicDelegateBuilder.GetMethod<getFrame_Delegate>(nativeWrapper, "getFrame");
        }
        #endregion

        /// <summary>
        /// Same pattern as the matching engine, using the _TI export names and the TI wrapper type
        /// as default.
        /// </summary>
        public static string[] GetAlgorithms(out string DefaultAlgorithm, NativeLibrary NativeWrapper = null)
        {
            var NativeType = NativeWrapper != null ? NativeWrapper.Wrapper : typeof(NativeSDK_TIWrapper);
            var _getAlgorithmCount = DynamicDelegateBuilder.GetMethod<getAlgorithmCount_Delegate>(NativeType, "getAlgorithmCount_TI");
            var _getAlgorithm = DynamicDelegateBuilder.GetMethod<getAlgorithm_Delegate>(NativeType, "getAlgorithm_TI");
            var _getDefaultAlg = DynamicDelegateBuilder.GetMethod<getDefaultAlgorithm_Delegate>(NativeType, "getDefaultAlgorithm_TI");

            uint count = 0;

            FPSDKException.CheckResult(_getAlgorithmCount(out count));
            string[] array = new string[count];
            // The shared buffer is reused for every ID, so each value is copied with ToString
            // before the next call.
            StringBuilder defaultAlg = new StringBuilder(65);
            uint length = 0;
            // get all algorithms
            for (uint i = 0; i < count; ++i)
            {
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

        internal IntPtr m_Handle = IntPtr.Zero;

        /// <summary>
        /// Initializes the template information module with the specified algorithm.
        /// </summary>
        /// <param name="AlgorithmID"></param>
        /// <param name="NativeWrapper"></param>
        public TemplateInformation(string AlgorithmID = "", NativeLibrary NativeWrapper = null)
        {
            // Binding must happen before init because the handle comes from _initSDK_TI.
            InitNativeMethods(NativeWrapper != null ? NativeWrapper.Wrapper : typeof(NativeSDK_TIWrapper));

            var h = _initSDK_TI(AlgorithmID);

            // Failure to create a handle becomes an exception instead of leaving an invalid handle
            // stored.
            if (Handle.InvalidHandle == h)
            {
                FPSDKException.CheckResult(-1);
            }

            m_Handle = h;
        }


        #region members
        /// <summary>
        /// This function frees native implementation. 
        /// Using SDK object after calling this function is not allowed 
        /// </summary>
        public void Dispose()
        {
            if (m_Handle != IntPtr.Zero)
            {
                _closeSDK_TI(m_Handle);
                m_Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// This function is used to extract quality of the finger image from the biometric image template. 
        /// The quality of the template is between 0 and 100, where higher values mean higher quality.
        /// Template must be processed using IP_Init and IP_Process methods in order to use this method.
        /// </summary>
        /// <param name="Template">biometric image template, must be correct</param>
        /// <param name="FingerIndex">finger to retrieve quality from</param>
        /// <returns>quality</returns>
        public byte GetQuality(byte[] Template, Int32 FingerIndex)
        {
            byte quality = 0;

            int rc = _getQuality(this.m_Handle, Template, FingerIndex, out quality);
            FPSDKException.CheckResult(rc);
            return quality;
        }

        /// <summary>
        /// This function returns information about the specified template previously created using 
        /// ImageProcessing module. Template must be correct. 
        /// </summary>
        /// <param name="Template">biometric image template, must be correct</param>
        /// <param name="FingerIndex">2-highest order bit set - hand (0 - left, 1 - right), 5-lowest bits - finger (FINGER_ID), all the other bits must be zero</param>
        /// <returns>template information</returns>
        public TemplateInfo GetTemplateInfo(byte[] Template, Int32 FingerIndex)
        {
            TemplateInfoInternal info;
            int rc = _getTemplateInfo(m_Handle, Template, FingerIndex, out info);
            FPSDKException.CheckResult(rc);

            // The native struct is unsigned and packed; fields are narrowed to the public types
            // here, and the four version parts form a System.Version.
            return new TemplateInfo()
            {
                Finger = (FingerType)info.Finger,
                Points = (int)info.Points,
                ProductId = (int)info.ProductId,
                Quality = (byte)info.Quality,
                RelPoints = (int)info.RelPoints,
                Size = (int)info.Size,
                Version = new Version((int)info.MajorVer, (int)info.MinorVer, (int)info.SpackNum, (int)info.BuildNum),
                Format = info.Format,
                HasFrame = info.HasFrame,
                Unpacked = info.Unpacked,
                HasPattern = info.HasPattern,
                Pattern = info.Pattern
            };
        }

        /// <summary>
        /// returns number of fingers in the template 
        /// </summary>
        /// <param name="Template">biometric image template, must be correct</param>
        /// <returns>number of fingers</returns>
        public Int32 GetNFingers(byte[] Template)
        {
            Int32 numFingers = 0;

            int rc = _getNFingers(m_Handle, Template, out numFingers);
            FPSDKException.CheckResult(rc);

            return numFingers;
        }

        /// <summary>
        /// returns minutiae for specified finger 
        /// </summary>
        /// <param name="Template">biometric image template, must be correct</param>
        /// <param name="FingerIndex">2-highest order bit set - hand (0 - left, 1 - right), 5-lowest bits - finger (FINGER_ID), all the other bits must be zero</param>
        /// <returns>minutiae array</returns>
        public Minutiae[] GetMinutiae(byte[] Template, Int32 FingerIndex)
        {
            // The buffer is sized to the 256 entries the delegate marshals; only the first
            // numMinutiae are returned.
            Minutiae[] minutiae = new Minutiae[256];
            UInt32 numMinutiae = (UInt32)minutiae.Length;

            int rc = _getMinutiae(m_Handle, Template, (UInt32)FingerIndex, ref numMinutiae, minutiae);

            FPSDKException.CheckResult(rc);

            // If the native call reports zero minutiae, an empty array is returned.
            Minutiae[] data = new Minutiae[numMinutiae];

            Array.Copy(minutiae, data, numMinutiae);
            return data;
        }

        /// <summary>
        /// returns array of singularities for the specified finger 
        /// </summary>
        /// <param name="Template">biometric image template, must be correct</param>
        /// <param name="FingerIndex">2-highest order bit set - hand (0 - left, 1 - right), 5-lowest bits - finger (FINGER_ID), all the other bits must be zero</param>
        /// <param name="Pattern">pattern</param>
        /// <returns>array  of singularity</returns>
        public Singularity[] GetSingularity(byte[] Template, Int32 FingerIndex, out PatternType Pattern)
        {
            // Sized to the 16 entries declared on the delegate; the result is trimmed to
            // numSingularity.
            Singularity[] singularity = new Singularity[16];
            UInt32 numSingularity = (UInt32)singularity.Length;

            int rc = _getSingularity(m_Handle, Template, (UInt32)FingerIndex, ref numSingularity, singularity, out Pattern);
            FPSDKException.CheckResult(rc);

            Singularity[] data = new Singularity[numSingularity];

            Array.Copy(singularity, data, numSingularity);

            return data;
        }

        /// <summary>
        /// extracts an image by copying the area of the specified template specified by \see GetFrame function
        /// </summary>
        /// <param name="Template">biometric image template, must be correct</param>
        /// <param name="FingerIndex">2-highest order bit set - hand (0 - left, 1 - right), 5-lowest bits - finger (FINGER_ID), all the other bits must be zero</param>
        /// <returns>area as byte array</returns>
        public byte[] GetArea(byte[] Template, Int32 FingerIndex)
        {
            // The frame is read first because its size decides the buffer for the area copy.
            Rectangle frame = GetFrame(Template, FingerIndex);

            // One byte per pixel of the frame: a 200 by 300 frame gives 60000 bytes.
            UInt32 size = (uint)(frame.Width * frame.Height);
            byte[] image = new byte[size];

            int rc = _getArea(this.m_Handle, Template, (UInt32)FingerIndex, image);
            FPSDKException.CheckResult(rc);
            return image;
        }

        /// <summary>
        /// Returns bounding rectangle of the frame for the specified template (the frame contains the fingerprint area without background)
        /// </summary>
        /// <param name="Template">biometric image template, must be correct</param>
        /// <param name="FingerIndex">2-highest order bit set - hand (0 - left, 1 - right), 5-lowest bits - finger (FINGER_ID), all the other bits must be zero</param>
        /// <returns></returns>
        public Rectangle GetFrame(byte[] Template, Int32 FingerIndex)
        {
            FrameInternal cutFrame = new FrameInternal();
            int rc = _getFrame(this.m_Handle, Template, (UInt32)FingerIndex, ref cutFrame);
            FPSDKException.CheckResult(rc);
            return cutFrame.ToRectangle();
        }

        #endregion
    }
}
