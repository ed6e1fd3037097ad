/*
 * Checks that each engine lists its algorithm IDs and default, that listed IDs open engines, and
 * that an unlisted ID fails with code -1.
 */
using PELRIMEX.FPSDK.IP;
using PELRIMEX.FPSDK.MA;
using PELRIMEX.FPSDK.TI;
using Xunit;

namespace PELRIMEX.FPSDK.Tests
{
    public class AlgorithmTests
    {
        [Fact]
        public void ListedAlgorithmsOpenEngines()
        {
            string[] ma = MatchingAlgorithm.GetAlgorithms(out string maDefault);
            string[] ti = TemplateInformation.GetAlgorithms(out string tiDefault);
            Assert.Equal(new[] { "standin-ma-1" }, ma);
            Assert.Equal("standin-ma-1", maDefault);
            Assert.Equal(new[] { "standin-ti-1" }, ti);
            Assert.Equal("standin-ti-1", tiDefault);

            // Opening both with no argument and with the listed ID shows that both paths reach a
            // valid native handle.
            using (new MatchingAlgorithm())
            using (new MatchingAlgorithm(ma[0]))
            using (new TemplateInformation())
            using (new TemplateInformation(ti[0]))
            {
            }
        }

        [Fact]
        public void UnknownAlgorithmThrows()
        {
            // An ID listed by the template-information engine is still refused by the matcher.
            Assert.Equal(-1, Assert.Throws<FPSDKException>(() => new MatchingAlgorithm("standin-ti-1")).ErrorCode);
            Assert.Equal(-1, Assert.Throws<FPSDKException>(() => new TemplateInformation("unknown")).ErrorCode);
            Assert.Equal(-1, Assert.Throws<FPSDKException>(() => new ImageProcessor("unknown")).ErrorCode);
        }
    }
}
