namespace Atom.Core.Numerics
{
    public static class AtomMath
    {
        /// <summary>
        /// The value rounded to the given number of significant digits (1234 -> 1200 with 2).
        /// </summary>
        public static double RoundWithSignificativeNumber(double value, int digits)
        {
            if (value == 0 || double.IsNaN(value) || double.IsInfinity(value))
                return value;
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(value))) + 1 - digits);
            return Math.Round(value / scale) * scale;
        }

        /// <summary>
        /// True when the two values differ by no more than the tolerance.
        /// </summary>
        public static bool AreDoubleAlmostEqual(this double a, double b, double tolerance)
        {
            return Math.Abs(a - b) <= tolerance;
        }
    }
}
