/*
 * Lets an int be raised to an int power, returning a double.
 */
namespace SpectraPen.Data
{
    internal static class MathExtension
    {
        public static double Pow(this int x, int y)
        {
            return System.Math.Pow(x, y);
        }
    }
}
