/*
 * Tests ImageProcessor on a shared two-finger template built once by the TwoFingerTemplate
 * fixture. They cover frames, qualities, callbacks, Split/Join round trips, algorithm listing and
 * recovery after failed calls.
 */
using System;
using System.Drawing;
using System.Linq;
using PELRIMEX.FPSDK.IP;
using PELRIMEX.FPSDK.TI;
using Xunit;

namespace PELRIMEX.FPSDK.Tests
{
    public class ImageProcessorTests : IClassFixture<TwoFingerTemplate>
    {
        private readonly TwoFingerTemplate two;

        public ImageProcessorTests(TwoFingerTemplate two)
        {
            this.two = two;
        }

        [Fact]
        public void ProcessMakesATemplateOfTwoFingers()
        {
            Assert.NotEmpty(two.Template);
            // With no size limit each frame is the whole 128 by 144 finger area at the offset it
            // was drawn with.
            Assert.Equal(new[] { new Rectangle(12, 8, 128, 144), new Rectangle(20, 12, 128, 144) }, two.Frames);
            Assert.Equal(two.Frames, two.CallbackFrames);
            // The lighter ridges of the second finger give less contrast; the template takes the lower.
            Assert.InRange(two.Qualities[1], 1, two.Qualities[0] - 1);
            Assert.Equal(two.Qualities[1], two.Quality);

            Assert.Equal(PatternType.WhorlClassical, two.Patterns[0]);
            Singularity whorl = Assert.Single(two.Singularities[0]);
            Assert.Equal(SingularityType.Whorl, whorl.Type);
            // The whorl core must lie within 8 pixels of the drawn centre shifted by the
            // impression's offset (12, 8).
            Assert.InRange(whorl.X, 12 + Finger.Whorl.CentreX - 8, 12 + Finger.Whorl.CentreX + 8);
            Assert.InRange(whorl.Y, 8 + Finger.Whorl.CentreY - 8, 8 + Finger.Whorl.CentreY + 8);
            Assert.Equal(SingularityType.Loop, Assert.Single(two.Singularities[1]).Type);
            Assert.Equal(PatternType.LoopRightUnknown, two.Patterns[1]);

            for (int i = 0; i < 2; ++i)
            {
                // Each skeleton holds one byte per frame pixel, with 1000 to 4000 of them set to
                // 1.
                Assert.Equal(two.Frames[i].Width * two.Frames[i].Height, two.Skeletons[i].Length);
                Assert.InRange(two.Skeletons[i].Count(b => b == 1), 1000, 4000);
            }

            using (var ip = new ImageProcessor())
            {
                var frames = new Rectangle[1];
                ip.Process(new[] { two.Images[0] }, out byte quality, new ProcessParams { MaxWidth = 64, MaxHeight = 48 }, frames);
                // Limited to 64 by 48, the frame stays inside the unlimited one at (12, 8): 43 +
                // 64 = 107 ≤ 140 and 55 + 48 = 103 ≤ 152.
                Assert.Equal(new Rectangle(43, 55, 64, 48), frames[0]);
            }
        }

        [Fact]
        public void SplitAndJoin()
        {
            using (var ip = new ImageProcessor())
            using (var ti = new TemplateInformation())
            {
                // Split keeps finger order and each finger's own quality from the callbacks.
                Template[] parts = ip.Split(new Template { Data = two.Template, Finger = FingerType.Unknown, Quality = two.Quality });
                Assert.Equal(new[] { FingerType.RightThumb, FingerType.LeftIndexFinger }, parts.Select(p => p.Finger));
                Assert.Equal(two.Qualities, parts.Select(p => p.Quality));
                Assert.All(parts, p => Assert.Equal(1, ti.GetNFingers(p.Data)));

                Template joined = ip.Join(parts);
                Assert.Equal(FingerType.Unknown, joined.Finger);
                Assert.Equal(two.Quality, joined.Quality);
                // Joining the split parts rebuilds the original template byte for byte.
                Assert.Equal(two.Template, joined.Data);
                // A single part keeps its own finger.
                Assert.Equal(FingerType.LeftIndexFinger, ip.Join(new[] { parts[1] }).Finger);
            }
        }

        [Fact]
        public void ListsItsAlgorithm()
        {
            Assert.Equal(new[] { "standin-ip-1" }, ImageProcessor.GetAlgorithms(out string defaultAlgorithm));
            Assert.Equal("standin-ip-1", defaultAlgorithm);
        }

        [Fact]
        public void HarmlessMistakesThrowAndTheEngineGoesOn()
        {
            using (var ip = new ImageProcessor())
            {
                var notPgm = new InputImage { Image = new byte[64], Finger = FingerType.RightThumb };
                // 64 bytes without a PGM header make Process fail with code -3.
                Assert.Equal(-3, Assert.Throws<FPSDKException>(() => ip.Process(new[] { notPgm }, out byte q)).ErrorCode);

                // The quality callback accepts finger 0 and refuses finger 1, so Process ends with
                // code -6.
                var refused = Assert.Throws<FPSDKException>(() => ip.Process(two.Images, out byte q, new ProcessParams(), null, (i, q2) => i == 0, null, null));
                Assert.Equal(-6, refused.ErrorCode);

                // The same engine still processes afterwards and gives the fixture's quality.
                Assert.NotEmpty(ip.Process(two.Images, out byte quality));
                Assert.Equal(two.Quality, quality);
            }
        }
    }
}
