/*
 * Loads twelve spinner animation frames once, from this assembly's resources, and hands every
 * caller of SpinFrames the same array.
 */
using System.Drawing;
using System.Reflection;

internal static class SpinnerImages
{
    private static readonly Image[] frames;

    static SpinnerImages()
    {
        frames = new Image[12];
        ResourceImageCache loader = ResourceImageCache.ForAssembly(Assembly.GetAssembly(typeof(SpinnerImages)));
        for (int i = 0; i < frames.Length; i++)
        {
            // The index i + 1 is padded to two digits by D2, so the names end in spin16_01 through
            // spin16_12.
            frames[i] = loader.GetImage(string.Format("ZalriLio.ExceptionHunter.UI.Explorer.Spin.spin16_{0:D2}.png", i + 1));
        }
    }

    internal static Image[] SpinFrames { get { return frames; } }
}
