/*
 * For the GUI tests: a call of an abstract method that nothing loaded implements, which the engine
 * reports as a warning.
 */
namespace ZalriLio.Samples.Gui
{
    public abstract class Meter
    {
        public abstract int Read();
    }

    public static class Meters
    {
        public static int ReadAll(Meter meter)
        {
            return meter.Read();
        }
    }
}
