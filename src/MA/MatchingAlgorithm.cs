using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using PELRIMEX.FPSDK.Implementation;

namespace PELRIMEX.FPSDK.MA
{
    /// <summary>
    /// This class contains routines to compare two Biometric Image templates.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class MatchingAlgorithm: IMatchingAlgorithm, IDisposable
    {
        /// <summary>
        /// Destructor
        /// </summary>
        ~MatchingAlgorithm()
        {
            // The finalizer calls Dispose, so the native handle is closed even when the caller
            // never disposes; Dispose zeroes the handle, so a later second call does nothing.
            Dispose();
        }

        #region --> Native Methods


        /// <summary>
        /// The native entry is resolved at run time from the wrapper type, so a custom
        /// NativeLibrary can supply its own implementation with the same signature.
        /// </summary>
        private delegate IntPtr initSDK_MA_Delegate(string AlgorithmID = "");

        private initSDK_MA_Delegate _initSDK_MA;

        private delegate void closeSDK_MA_Delegate(IntPtr hHandle);

        private closeSDK_MA_Delegate _closeSDK_MA;

        /// <summary>
        /// Templates go in as managed byte arrays; similarity and the matched count come back
        /// through out parameters, and the int result is a status code checked by
        /// FPSDKException.CheckResult.
        /// </summary>
        private delegate int match_Delegate(IntPtr hHandle, byte[] pTempl1, byte[] pTempl2, ref SearchParams searchParams, out byte similarity, out Int32 numMatched);

        private match_Delegate _match;

        private delegate int detailedMatch_Delegate(IntPtr hHandle, byte[] pTempl1, UInt32 finger1, byte[] pTempl2, UInt32 finger2, ref SearchParams searchParams, out byte similarity, out MatchResultInternal matchResult);

        private detailedMatch_Delegate _detailedMatch;

        private delegate int loadTemplate_Delegate(IntPtr hHandle, byte[] pTempl);

        private loadTemplate_Delegate _loadTemplate;

        private delegate int matchEx_Delegate(IntPtr hHandle, byte[] pTempl2, ref SearchParams searchParams, out byte similarity, out Int32 numMatched);

        private matchEx_Delegate _matchEx;

        private delegate int getAlgorithmCount_Delegate(out uint count);
        private delegate int getAlgorithm_Delegate(uint index, StringBuilder algorithm, ref uint length);
        private delegate int getDefaultAlgorithm_Delegate(StringBuilder defaultAlgorithm, ref uint length);

        /// <summary>
        /// Initialize native methods for wrapper
        /// </summary>
        /// <param name="nativeWrapper"></param>
        private void InitNativeMethods(Type nativeWrapper)
        {
            // Each delegate is looked up by export name on the given wrapper type; a name the type
            // does not declare is a lookup that the constructor depends on before any handle
            // exists.
            _initSDK_MA = DynamicDelegateBuilder.GetMethod<initSDK_MA_Delegate>(nativeWrapper, "initSDK_MA");
            _closeSDK_MA = DynamicDelegateBuilder.GetMethod<closeSDK_MA_Delegate>(nativeWrapper, "closeSDK_MA");
            _match = DynamicDelegateBuilder.GetMethod<match_Delegate>(nativeWrapper, "match");
            _detailedMatch = DynamicDelegateBuilder.GetMethod<detailedMatch_Delegate>(nativeWrapper, "detailedMatch");
            _loadTemplate = DynamicDelegateBuilder.GetMethod<loadTemplate_Delegate>(nativeWrapper, "loadTemplate");
            _matchEx = DynamicDelegateBuilder.GetMethod<matchEx_Delegate>(nativeWrapper, "matchEx");

        }
        #endregion

        /// <summary>
        /// Static: it needs no engine handle, so callers can list algorithm PelriMex before
        /// choosing one for the constructor.
        /// </summary>
        public static string[] GetAlgorithms(out string DefaultAlgorithm, NativeLibrary NativeWrapper = null)
        {
            var NativeType = NativeWrapper != null ? NativeWrapper.Wrapper : typeof(NativeSDK_MAWrapper);
            // The names carry the _MA suffix used by the default wrapper; a custom wrapper must
            // expose the same names.
            var _getAlgorithmCount = DynamicDelegateBuilder.GetMethod<getAlgorithmCount_Delegate>(NativeType, "getAlgorithmCount_MA");
            var _getAlgorithm = DynamicDelegateBuilder.GetMethod<getAlgorithm_Delegate>(NativeType, "getAlgorithm_MA");
            var _getDefaultAlg = DynamicDelegateBuilder.GetMethod<getDefaultAlgorithm_Delegate>(NativeType, "getDefaultAlgorithm_MA");
            uint count = 0;

            FPSDKException.CheckResult(_getAlgorithmCount(out count));
            // With a count of zero the array is empty and the loop never runs, but the default
            // algorithm is still queried.
            string[] array = new string[count];
            // One 65-character buffer is reused for every ID and for the default, so each result
            // is copied out with ToString before the next call overwrites it.
            StringBuilder defaultAlg = new StringBuilder(65);
            // length carries the buffer's capacity in and the ID's length out, so it is set to the
            // capacity again before each call.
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
        /// Creates the matching engine with the specified algorithm
        /// </summary>
        /// <param name="AlgorithmID">algorithm ID, empty string to use default algorithm</param>
        /// <param name="NativeWrapper">native library to use, null for the default one</param>
        public MatchingAlgorithm(string AlgorithmID = "", NativeLibrary NativeWrapper = null)
        {
            // Delegates must be bound before _initSDK_MA is called, because the handle comes from
            // that call.
            InitNativeMethods(NativeWrapper != null ? NativeWrapper.Wrapper : typeof(NativeSDK_MAWrapper));

            var res = _initSDK_MA(AlgorithmID);

            // An invalid handle is turned into an exception through CheckResult(-1), so the object
            // is never left holding an invalid handle.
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
            // Zero marks "already closed", which makes Dispose safe to call twice or from the
            // finalizer after an explicit call.
            if (m_Handle != IntPtr.Zero)
            {
                _closeSDK_MA(m_Handle);
                m_Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// This function matches two templates using default search parameters and returns similarity.
        /// </summary>
        /// <param name="Template1">first template</param>
        /// <param name="Template2">second template</param>
        /// <returns>matching score (similarity)</returns>
        public byte Match(byte[] Template1, byte[] Template2)
        {
            int numMatched;
            // The two shorter overloads only fill in defaults and discard the matched count; all
            // work is done in the four-argument overload.
            return Match(Template1, Template2, SearchParams.Default, out numMatched);
        }

        /// <summary>
        /// This function matches two templates and returns similarity.
        /// </summary>
        /// <param name="Template1">first template</param>
        /// <param name="Template2">second template</param>
        /// <param name="SearchParams">see definition of SearchParams</param>
        /// <returns>matching score (similarity)</returns>
        public byte Match(byte[] Template1, byte[] Template2, SearchParams SearchParams)
        {
            int numMatched;
            return Match(Template1, Template2, SearchParams, out numMatched);
        }

        /// <summary>
        /// This function matches two templates and returns similarity. 
        /// If the Template is captured without the hints of skeleton indicating the center of finger
        /// the match results are unpredictable.
        /// The similarity is between 0 and 100, where higher values mean greater probability that the 
        /// templates belong to the same finger of the same person.
        /// </summary>
        /// <param name="Template1">first template</param>
        /// <param name="Template2">second template</param>
        /// <param name="SearchParams">see definition of SearchParams</param>
        /// <param name="NumMatched">number of matched minutiae</param>
        /// <returns>matching score (similarity)</returns>
        public byte Match(byte[] Template1, byte[] Template2, SearchParams SearchParams, out int NumMatched)
        {
            byte similarity = 0;

            // SearchParams is passed by ref to match the native signature; the caller's copy is a
            // value parameter, so native changes do not reach the caller.
            int rc = _match(this.m_Handle, Template1, Template2, ref SearchParams, out similarity, out NumMatched);
            FPSDKException.CheckResult(rc);
            return similarity;
        }

        /// <summary>
        /// This function matches two templates and determines the similarity between them. 
        /// If the Template is captured without the hints of skeleton indicating the center of finger the 
        /// match results are unpredictable.
        /// The similarity is between 0 and 100, where higher values mean greater probability that the 
        /// templates belong to the same finger of the same person.
        /// </summary>
        /// <param name="Template1">first template</param>
        /// <param name="Finger1">hand and finger to be read from first template</param>
        /// <param name="Template2">second template</param>
        /// <param name="Finger2">hand and finger to be read from second template</param>
        /// <param name="SearchParams">see definition of SearchParams</param>
        /// <param name="MatchResult">result of matching</param>
        /// <returns>matching score (similarity)</returns>
        public byte DetailedMatch(byte[] Template1, UInt32 Finger1, byte[] Template2, UInt32 Finger2, SearchParams SearchParams, out MatchResult MatchResult)
        {
            byte similarity = 0;
            // The native side fills the fixed-size struct, including its 256-entry pair array,
            // which is trimmed to numPairs afterwards.
            MatchResultInternal matchResult = new MatchResultInternal();

            int rc = _detailedMatch(this.m_Handle, Template1, Finger1, Template2, Finger2, ref SearchParams, out similarity, out matchResult);
            FPSDKException.CheckResult(rc);
            MatchResult = MatchResultInternal.ToMatchResult(matchResult);
            return similarity;
        }


        /// <summary>
        /// This function loads into the Engine first template to match with others.
        /// 
        /// The purpose of \see LoadTemplate and \see MatchEx functions is performance gain.  Instead of calling 
        /// \see Match and passing first template each time the client can load the first template using this function once,
        /// then subsequently call \see MatchEx and pass the second template each time. The Engine performs special caching 
        /// of first template thus improving performance.
        /// 
        /// \warning If two Biometric objects which will be used in thread-safe manner will call this and \see MatchEx functions, the client application must provide
        /// separate Engine for each BioObject, so that the calls to \see LoadTemplate and \see MatchEx are not interleaved.
        /// </summary>
        /// <param name="Template1">first template</param>
        public void LoadTemplate(byte[] Template1)
        {
            // The loaded template is kept inside this engine handle, so MatchEx on the same
            // instance compares against it until the next LoadTemplate.
            int rc = _loadTemplate(this.m_Handle, Template1);
            FPSDKException.CheckResult(rc);
        }

        /// <summary>
        /// This function matches the second template with the template previously loaded with \see LoadTemplate function
        /// using default search parameters and returns similarity.
        /// </summary>
        /// <param name="Template2">second template</param>
        /// <returns>similarity</returns>
        public byte MatchEx(byte[] Template2)
        {
            int numMatched;
            return MatchEx(Template2, SearchParams.Default, out numMatched);
        }

        /// <summary>
        /// This function matches the second template with the template previously loaded with \see LoadTemplate function
        /// and returns similarity.
        /// </summary>
        /// <param name="Template2">second template</param>
        /// <param name="SearchParams">see definition of SearchParams</param>
        /// <returns>similarity</returns>
        public byte MatchEx(byte[] Template2, SearchParams SearchParams)
        {
            int numMatched;
            return MatchEx(Template2, SearchParams, out numMatched);
        }

        /// <summary>
        /// This function matches the second template with the template previously loaded with \see LoadTemplate function 
        /// and returns similarity. The similarity is between 0 and 100, where higher values mean greater probability that the 
        /// templates belong to the same finger of the same person.
        /// 
        /// \warning The client must call \see LoadTemplate function before calling this function
        /// </summary>
        /// <param name="Template2">second template</param>
        /// <param name="SearchParams">see definition of SearchParams</param>
        /// <param name="NumMatched">returns number of matched minutiae</param>
        /// <returns>similarity</returns>
        public byte MatchEx(byte[] Template2, SearchParams SearchParams, out int NumMatched)
        {
            byte similarity = 0;

            // Only the second template is sent; the first is the one held by the handle from the
            // last LoadTemplate call.
            int rc = _matchEx(this.m_Handle, Template2, ref SearchParams, out similarity, out NumMatched);
            FPSDKException.CheckResult(rc);
            return similarity;
        }
        #endregion
    }
}
