/*
 * Clamps an integer extension value into the inclusive range min to max, testing min first.
 */
namespace Win16NewExecutableFormatViewer
{
    public static class Utility
    {
        public static int Clip(this int value, int min, int max)
        {
            if (value < min)
                return min;

            if (value > max)
                return max;

            return value;
        }
    }
}
