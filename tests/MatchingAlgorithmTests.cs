/*
 * These tests check MatchingAlgorithm against templates that Finger builds in memory. The same
 * right thumb is rendered at two offsets, and a different thumb is rendered at the first offset.
 * The three templates are static, so every test shares them. Each test creates and disposes its
 * own MatchingAlgorithm, and uses TemplateInformation to read the minutiae against which scores,
 * match counts and minutia pairs are checked.
 */
using System;
using PELRIMEX.FPSDK.Implementation;
using PELRIMEX.FPSDK.MA;
using PELRIMEX.FPSDK.TI;
using Xunit;

namespace PELRIMEX.FPSDK.Tests
{
    public class MatchingAlgorithmTests
    {
        // Two impressions of one right thumb, the second shifted by (18, 12) and cropped by the
        // image's margin, and another person's right thumb.
        private static readonly byte[] First = Finger.Template(Finger.Whorl.Impression(FingerType.RightThumb, 12, 8));
        private static readonly byte[] Second = Finger.Template(Finger.Whorl.Impression(FingerType.RightThumb, 30, 20, 80));
        /// <summary>
        /// Other uses the same finger type and offsets as First, so a lower score can only come
        /// from the different Finger it is built from.
        /// </summary>
        private static readonly byte[] Other = Finger.Template(new Finger("whorl", 1).Impression(FingerType.RightThumb, 12, 8));

        [Fact]
        public void MatchesOneToOne()
        {
            using (var ma = new MatchingAlgorithm())
            using (var info = new TemplateInformation())
            {
                // Low search speed is used here, with the out parameter giving how many minutiae
                // were paired.
                byte same = ma.Match(First, Second, new SearchParams { Speed = SearchSpeed.Low }, out int matched);
                byte other = ma.Match(First, Other);
                Assert.InRange(same, 70, 100);
                // The threshold uses integer division, so if same is 81, other must be between 0
                // and 40.
                Assert.InRange(other, 0, same / 2);
                // The paired count can't exceed the minutiae in First's finger 0, and at least 8
                // pairs are required.
                Assert.InRange(matched, 8, info.GetMinutiae(First, 0).Length);
                Assert.InRange(ma.Match(First, Second, SearchParams.Default), 70, 100);
            }
        }

        [Fact]
        public void DetailedMatchPairsMinutiaeAtMatchingPlaces()
        {
            using (var ma = new MatchingAlgorithm())
            using (var info = new TemplateInformation())
            {
                byte similarity = ma.DetailedMatch(First, 0, Second, 0, SearchParams.Default, out MatchResult result);
                // The test requires DetailedMatch with SearchParams.Default to return the same
                // score as the two-argument Match overload.
                Assert.Equal(ma.Match(First, Second), similarity);
                Assert.Equal(similarity, result.Similarity);
                Assert.Equal(FingerType.RightThumb, result.Finger1);
                Assert.Equal(FingerType.RightThumb, result.Finger2);
                // The two centers differ by (17, 12), within one pixel of the (18, 12) shift
                // between the impressions.
                Assert.Equal(new System.Drawing.Point(75, 79), result.Finger1Center);
                Assert.Equal(new System.Drawing.Point(92, 91), result.Finger2Center);
                // Only a shift separates the impressions, so the aligning angle must stay near
                // zero.
                Assert.InRange(result.Angle, -10, 10);

                Minutiae[] first = info.GetMinutiae(First, 0), second = info.GetMinutiae(Second, 0);
                Assert.InRange(result.MatchedMinutiaPairs.Length, 8, first.Length);
                foreach (MinutiaPair pair in result.MatchedMinutiaPairs)
                {
                    // M1 indexes finger 0 of First and M2 indexes finger 0 of Second, the same
                    // lists that TemplateInformation returns.
                    Minutiae a = first[pair.M1], b = second[pair.M2];
                    Assert.Equal(a.Type, b.Type);
                    // The expected displacement is 30 - 12 = 18 in X and 20 - 8 = 12 in Y, with a
                    // tolerance of 3 pixels either way.
                    Assert.InRange(b.X - a.X, 18 - 3, 18 + 3);
                    Assert.InRange(b.Y - a.Y, 12 - 3, 12 + 3);
                }
            }
        }

        [Fact]
        public void LoadOnceMatchMany()
        {
            using (var ma = new MatchingAlgorithm())
            {
                ma.LoadTemplate(First);
                // First is included, so MatchEx must also reproduce the self-match score of the
                // loaded template.
                foreach (byte[] template in new[] { Second, Other, First })
                {
                    Assert.Equal(ma.Match(First, template), ma.MatchEx(template));
                }
            }
        }

        [Fact]
        public void MatchesThroughAPluggedNativeLibrary()
        {
            using (var ma = new MatchingAlgorithm())
            using (var plugged = new MatchingAlgorithm("", new NativeLibrary(typeof(NativeSDK_MAWrapper))))
            {
                // A MatchingAlgorithm built with an empty string and a NativeLibrary over
                // NativeSDK_MAWrapper must score exactly as the default constructor does.
                Assert.Equal(ma.Match(First, Second), plugged.Match(First, Second));
                // GetAlgorithms is asked through the same kind of NativeLibrary, and its out id is
                // not checked.
                Assert.Equal(new[] { "standin-ma-1" }, MatchingAlgorithm.GetAlgorithms(out string id, new NativeLibrary(typeof(NativeSDK_MAWrapper))));
            }
        }

        [Fact]
        public void BinningTakesTheLowestOrHighestFingerScore()
        {
            var index = new Finger("loop", 5);
            byte[] two1 = Finger.Template(Finger.Whorl.Impression(FingerType.RightThumb, 12, 8), index.Impression(FingerType.RightIndexFinger, 12, 8));
            byte[] two2 = Finger.Template(Finger.Whorl.Impression(FingerType.RightThumb, 30, 20), index.Impression(FingerType.RightIndexFinger, 52, 44));
            using (var ma = new MatchingAlgorithm())
            {
                // Single-finger scores for each finger alone give the values that the two-finger
                // binning results are compared with.
                var thumbs = ma.Match(Finger.Template(Finger.Whorl.Impression(FingerType.RightThumb, 12, 8)), Finger.Template(Finger.Whorl.Impression(FingerType.RightThumb, 30, 20)));
                var indexes = ma.Match(Finger.Template(index.Impression(FingerType.RightIndexFinger, 12, 8)), Finger.Template(index.Impression(FingerType.RightIndexFinger, 52, 44)));
                // If the two scores were equal, the minimum and maximum checks below could not
                // tell low binning from high binning.
                Assert.NotEqual(thumbs, indexes);

                var low = new SearchParams { Speed = SearchSpeed.Normal, ScoreMethod = CumulativeScoreMethod.LowBinning };
                var high = new SearchParams { Speed = SearchSpeed.Normal, ScoreMethod = CumulativeScoreMethod.HighBinning };
                // LowBinning must return the weaker finger's score and HighBinning the stronger
                // one's, while the default method falls between the two.
                Assert.Equal(Math.Min(thumbs, indexes), ma.Match(two1, two2, low));
                Assert.Equal(Math.Max(thumbs, indexes), ma.Match(two1, two2, high));
                Assert.InRange(ma.Match(two1, two2), Math.Min(thumbs, indexes), Math.Max(thumbs, indexes));
            }
        }

        [Fact]
        public void MatchExBeforeLoadTemplateThrows()
        {
            using (var ma = new MatchingAlgorithm())
            {
                // MatchEx needs LoadTemplate to have been called on the same instance first, and
                // otherwise fails with error code -8.
                Assert.Equal(-8, Assert.Throws<FPSDKException>(() => ma.MatchEx(Second)).ErrorCode);
            }
        }
    }
}
