using System;
using System.IO;
using PELRIMEX.FPSDK;
using PELRIMEX.FPSDK.IP;
using PELRIMEX.FPSDK.MA;
using PELRIMEX.FPSDK.TI;

// Makes a template of each PGM finger image given, prints its quality and finger count, and
// matches the first against the others.
using (var ip = new ImageProcessor())
using (var ti = new TemplateInformation())
using (var ma = new MatchingAlgorithm())
{
    var templates = new byte[args.Length][];
    for (int i = 0; i < args.Length; ++i)
    {
        var image = new InputImage { Image = File.ReadAllBytes(args[i]), Finger = FingerType.Unknown };
        templates[i] = ip.Process(new[] { image }, out byte quality);
        Console.WriteLine($"{args[i]}: quality {quality}, {ti.GetNFingers(templates[i])} finger(s)");
    }
    for (int i = 1; i < args.Length; ++i)
    {
        Console.WriteLine($"{args[0]} ~ {args[i]}: similarity {ma.Match(templates[0], templates[i])}");
    }
}
