/*
 * MatchResultInternal mirrors the native detailed-match result, and ToMatchResult turns it into
 * the public MatchResult.
 */
using System;
using System.Runtime.InteropServices;

namespace PELRIMEX.FPSDK.MA
{
    /// <summary>
    /// Pack 1 means no padding after the similarity byte, as the native layout expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct MatchResultInternal
    {
        public const int MAX_MINUTIAE_RESULT = 256;
        public int finger1;
        public int finger2;
        public byte similarity;
        public UInt32 numPairs;

        /// <summary>
        /// Fixed inline array of 256 pairs; numPairs says how many are valid.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_MINUTIAE_RESULT)]
        public MinutiaPair[] minutiaeMatched;

        public PointInternal finger1Center;
        public PointInternal finger2Center;
        public Int32 angle;

        internal static MatchResult ToMatchResult(MatchResultInternal res)
        {
            MatchResult matchResult = new MatchResult();
            matchResult.Finger1 = (FingerType)res.finger1;
            matchResult.Finger2 = (FingerType)res.finger2;
            matchResult.Similarity = res.similarity;
            matchResult.Angle = res.angle;
            matchResult.Finger1Center = new System.Drawing.Point(res.finger1Center.X, res.finger1Center.Y);
            matchResult.Finger2Center = new System.Drawing.Point(res.finger2Center.X, res.finger2Center.Y);

            // Only the first numPairs entries are copied: numPairs 12 gives a 12-element array.
            matchResult.MatchedMinutiaPairs = new MinutiaPair[res.numPairs];
            Array.Copy(res.minutiaeMatched, matchResult.MatchedMinutiaPairs, res.numPairs);
            return matchResult;
        }

    }
}
