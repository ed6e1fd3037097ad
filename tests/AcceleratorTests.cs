/*
 * Checks the accelerator's build, validate and 1:N identify cycle against templates of synthetic
 * finger images. Gallery entries are copied into native memory from AllocateAccelerator and freed
 * after the search.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using PELRIMEX.FPSDK.ACC;
using PELRIMEX.FPSDK.MA;
using Xunit;

namespace PELRIMEX.FPSDK.Tests
{
    public class AcceleratorTests
    {
        /// <summary>
        /// The order matters: the whorl is at index 1, which IdentifiesTheProbeInTheGallery expects
        /// as the top hit.
        /// </summary>
        private static readonly Finger[] Fingers = { Finger.Loop, Finger.Whorl, Finger.Arch };

        [Fact]
        public void BuildsAndValidates()
        {
            using (var acc = new Accelerator(10, 1))
            {
                byte[] accelerator = acc.Build(Finger.Template(Finger.Whorl.Impression(FingerType.RightThumb, 12, 8)));
                Assert.True(acc.Validate(accelerator, false));
                Assert.True(acc.Validate(accelerator, true));

                // Flipping one bit near the end leaves the layout intact, so only the full check
                // rejects it.
                accelerator[accelerator.Length - 6] ^= 0x40;
                Assert.True(acc.Validate(accelerator, false));
                Assert.False(acc.Validate(accelerator, true));
            }
        }

        [Fact]
        public void IdentifiesTheProbeInTheGallery()
        {
            using (var acc = new Accelerator(10, 1))
            {
                IntPtr[] gallery = Fingers.Select(f => acc.Build(Finger.Template(f.Impression(FingerType.RightThumb, 12, 8)))).Select(a =>
                {
                    IntPtr p = acc.AllocateAccelerator(a.Length);
                    Marshal.Copy(a, 0, p, a.Length);
                    return p;
                }).ToArray();
                // The probe shows the same whorl shifted to (30, 20) with lighter ridges, so it
                // must match its gallery entry without being identical.
                byte[] probe = Finger.Template(Fingers[1].Impression(FingerType.RightThumb, 30, 20, 80));

                int count = 2;
                RL[] results = acc.Identify(new AcceleratorSearchParams { Speed = SearchSpeed.Normal }, probe, gallery, ref count);
                Assert.Equal(2, count);
                Assert.Equal(2, results.Length);
                Assert.Equal(1, results[0].Index);
                // The runner-up must score at most half the top score, which keeps the true match
                // clearly ahead.
                Assert.InRange(results[1].Score, 0, results[0].Score / 2);

                // Asking for more results than the gallery holds returns all 3, and count is
                // lowered to 3.
                count = 5;
                Assert.Equal(3, acc.Identify(new AcceleratorSearchParams(), probe, gallery, ref count).Length);
                Assert.Equal(3, count);
                foreach (IntPtr p in gallery)
                {
                    acc.FreeAccelerator(p);
                }
            }
        }

        [Fact]
        public void GalleryLargerThanMaxGalleryThrows()
        {
            using (var acc = new Accelerator(1, 1))
            {
                byte[] template = Finger.Template(Finger.Whorl.Impression(FingerType.RightThumb, 12, 8)), accelerator = acc.Build(template);
                IntPtr p = acc.AllocateAccelerator(accelerator.Length);
                Marshal.Copy(accelerator, 0, p, accelerator.Length);
                int count = 1;
                // MaxGallery 1 with two gallery entries (the same pointer twice) makes the native
                // search return status -7.
                Assert.Equal(-7, Assert.Throws<FPSDKException>(() => acc.Identify(new AcceleratorSearchParams(), template, new[] { p, p }, ref count)).ErrorCode);
                acc.FreeAccelerator(p);
            }
        }
    }
}
