using System;
using System.Drawing;
using System.Text;
using PELRIMEX.FPSDK.IP;

namespace PELRIMEX.FPSDK.Tests
{
    /// <summary>
    /// Draws binary PGM finger images: dark ridges whose phase follows rings (whorl), nested arches
    /// bent round a core (loop) or waves (arch), with minutiae where spiral terms split the ridges.
    /// A finger is drawn into a 128 by 144 area placed at an offset in the image, so two
    /// impressions of one finger are shifted and cropped differently by the image's margin.
    /// </summary>
    public class Finger
    {
        public string Kind;
        public int Period, CentreX, CentreY;
        public (double X, double Y, int Sign)[] Spirals;

        public Finger(string kind, int seed)
        {
            Kind = kind;
            var random = new Random(seed);
            Period = 8 + random.Next(3);
            CentreX = 52 + random.Next(24);
            CentreY = 52 + random.Next(24);
            Spirals = new (double, double, int)[12];
            for (int i = 0; i < Spirals.Length; ++i)
            {
                Spirals[i] = (16 + random.Next(96), 16 + random.Next(112), i % 2 == 0 ? 1 : -1);
            }
        }

        public static readonly Finger Whorl = new Finger("whorl", 7), Loop = new Finger("loop", 2), Arch = new Finger("arch", 3);

        private double Phase(double x, double y)
        {
            double cx = CentreX, cy = CentreY;
            double distance = Kind == "whorl" ? Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy))
                : Kind == "loop" ? (y < cy ? Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)) : Math.Abs(x - cx))
                : y + 8 * Math.Sin(x * Math.PI / 64);
            double phase = distance * 2 * Math.PI / Period;
            foreach (var s in Spirals)
            {
                phase += s.Sign * Math.Atan2(y - s.Y, x - s.X);
            }
            return phase;
        }

        /// <summary>
        /// The finger's area at (dx, dy) in a 160 by 176 image with a 4-pixel margin; ridges of the
        /// given grey on a background of 225.
        /// </summary>
        public byte[] Draw(int dx, int dy, byte ridge = 30)
        {
            const int width = 160, height = 176;
            var header = Encoding.ASCII.GetBytes("P5\n# finger\n" + width + " " + height + "\n255\n");
            var image = new byte[header.Length + width * height];
            header.CopyTo(image, 0);
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    double px = x - dx, py = y - dy;
                    bool inside = px >= 0 && px < 128 && py >= 0 && py < 144 && x >= 4 && y >= 4 && x < width - 4 && y < height - 4;
                    image[header.Length + y * width + x] = inside && Math.Cos(Phase(px, py)) > 0 ? ridge : (byte)225;
                }
            }
            return image;
        }

        public InputImage Impression(FingerType type, int dx, int dy, byte ridge = 30)
        {
            return new InputImage { Image = Draw(dx, dy, ridge), Finger = type };
        }

        public static byte[] Template(params InputImage[] images)
        {
            using (var ip = new ImageProcessor())
            {
                return ip.Process(images, out byte quality);
            }
        }
    }

    /// <summary>
    /// A whorl (right thumb) and a loop with lighter ridges (left index finger) processed into one
    /// template, with what Process and its callbacks reported for each finger.
    /// </summary>
    public class TwoFingerTemplate
    {
        public readonly InputImage[] Images = { Finger.Whorl.Impression(FingerType.RightThumb, 12, 8), Finger.Loop.Impression(FingerType.LeftIndexFinger, 20, 12, 80) };
        public readonly byte[] Template;
        public readonly byte Quality;
        public readonly Rectangle[] Frames = new Rectangle[2], CallbackFrames = new Rectangle[2];
        public readonly byte[] Qualities = new byte[2];
        public readonly PatternType[] Patterns = new PatternType[2];
        public readonly Singularity[][] Singularities = new Singularity[2][];
        public readonly byte[][] Skeletons = new byte[2][];

        public TwoFingerTemplate()
        {
            using (var ip = new ImageProcessor())
            {
                Template = ip.Process(Images, out Quality, new ProcessParams(), Frames,
                    (i, frame) => { CallbackFrames[i] = frame; return true; },
                    (i, quality) => { Qualities[i] = quality; return true; },
                    (i, pattern, singularities) => { Patterns[i] = pattern; Singularities[i] = singularities; return true; },
                    (i, skeleton) => { Skeletons[i] = skeleton; return true; });
            }
        }
    }
}
