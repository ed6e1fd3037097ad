/*
 * These tests check that TemplateInformation reads back what TwoFingerTemplate put into one
 * two-finger template: finger 0 is a right thumb and finger 1 a left index finger. They cover
 * counts, qualities, header fields, minutiae, singularities, frames and the raw image area under
 * each frame. The fixture's expected values are compared with each getter, and every getter takes
 * the template plus a finger index.
 */
using System;
using System.Linq;
using PELRIMEX.FPSDK.TI;
using Xunit;

namespace PELRIMEX.FPSDK.Tests
{
    /// <summary>
    /// xUnit creates the fixture once and hands it to every test in this class, so its template and
    /// expected values are shared and should not be modified.
    /// </summary>
    public class TemplateInformationTests : IClassFixture<TwoFingerTemplate>
    {
        private readonly TwoFingerTemplate two;

        public TemplateInformationTests(TwoFingerTemplate two)
        {
            this.two = two;
        }

        [Fact]
        public void ReadsTemplateInformation()
        {
            using (var ti = new TemplateInformation())
            {
                Assert.Equal(2, ti.GetNFingers(two.Template));
                // Qualities are listed in finger order, index 0 then index 1.
                Assert.Equal(two.Qualities, new[] { ti.GetQuality(two.Template, 0), ti.GetQuality(two.Template, 1) });

                TemplateInfo info = ti.GetTemplateInfo(two.Template, 1);
                Assert.Equal(FingerType.LeftIndexFinger, info.Finger);
                // Size must equal the byte length of the whole two-finger template, not just one
                // finger's part.
                Assert.Equal(two.Template.Length, info.Size);
                Assert.Equal(new Version(1, 0, 0, 1), info.Version);
                Assert.Equal(TemplateFormat.TemplateFormat_v3, info.Format);
                Assert.Equal(two.Qualities[1], info.Quality);
                Assert.Equal(ti.GetMinutiae(two.Template, 1).Length, info.Points);
                // RelPoints must be at least 1 and strictly fewer than the total minutia count.
                Assert.InRange(info.RelPoints, 1, info.Points - 1);
                Assert.True(info.HasFrame && info.HasPattern);
                Assert.Equal(two.Patterns[1], info.Pattern);
                Assert.Equal(FingerType.RightThumb, ti.GetTemplateInfo(two.Template, 0).Finger);
            }
        }

        [Fact]
        public void ReadsMinutiaeAndSingularities()
        {
            using (var ti = new TemplateInformation())
            {
                Minutiae[] minutiae = ti.GetMinutiae(two.Template, 0);
                Assert.Contains(minutiae, m => m.Type == MinutiaeType.Ending);
                Assert.Contains(minutiae, m => m.Type == MinutiaeType.Bifurcation);
                // Every minutia of finger 0 must fall inside that finger's frame.
                Assert.All(minutiae, m => Assert.True(two.Frames[0].Contains(m.X, m.Y)));

                Singularity[] whorl = ti.GetSingularity(two.Template, 0, out PatternType whorlPattern);
                Singularity[] loop = ti.GetSingularity(two.Template, 1, out PatternType loopPattern);
                Assert.Equal(two.Singularities[0], whorl);
                Assert.Equal(two.Singularities[1], loop);
                Assert.Equal(PatternType.WhorlClassical, whorlPattern);
                Assert.Equal(two.Patterns[1], loopPattern);
                Assert.NotEqual(whorlPattern, loopPattern);
            }
        }

        [Fact]
        public void ReadsFrameAndArea()
        {
            using (var ti = new TemplateInformation())
            {
                for (int i = 0; i < 2; ++i)
                {
                    var frame = ti.GetFrame(two.Template, i);
                    Assert.Equal(two.Frames[i], frame);

                    byte[] image = two.Images[i].Image, area = ti.GetArea(two.Template, i);
                    // The images are taken as 160 pixels wide and 176 rows, so whatever bytes come
                    // before the pixels are counted as the header.
                    int header = image.Length - 160 * 176;
                    Assert.Equal(frame.Width * frame.Height, area.Length);
                    for (int y = 0; y < frame.Height; ++y)
                    {
                        // Each row of the area must equal the image row frame.Y + y, starting at
                        // column frame.X; for frame (10, 20), row 0 starts at header + 3210.
                        Assert.Equal(image.Skip(header + (frame.Y + y) * 160 + frame.X).Take(frame.Width), area.Skip(y * frame.Width).Take(frame.Width));
                    }
                }
            }
        }

        [Fact]
        public void HarmlessMistakesThrow()
        {
            using (var ti = new TemplateInformation())
            {
                // The template holds fingers 0 and 1 only, so index 2 fails with -5.
                Assert.Equal(-5, Assert.Throws<FPSDKException>(() => ti.GetMinutiae(two.Template, 2)).ErrorCode);
                // A 64-byte buffer that holds no template fails with -4 before any finger is read.
                Assert.Equal(-4, Assert.Throws<FPSDKException>(() => ti.GetNFingers(new byte[64])).ErrorCode);
            }
        }
    }
}
