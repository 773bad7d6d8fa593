namespace Atom.Core
{
    /// <summary>
    /// Smoothing of sampled signals.
    /// </summary>
    public static class Filter
    {
        /// <summary>
        /// Half of a triangular kernel for a smoothing level: 1, 2, ... level + 1 (times step), the
        /// last value being the centre.
        /// </summary>
        public static double[] GenerateFilterCoef(int level, double step)
        {
            int n = Math.Max(1, level + 1);
            return Enumerable.Range(1, n).Select(i => i * step).ToArray();
        }

        /// <summary>
        /// Symmetric FIR filter: coef holds one half of the kernel, its last value at the centre.
        /// Each point becomes the weighted mean of its neighbours (kernel times point weight);
        /// neighbours outside the signal are left out.
        /// </summary>
        public static double[] CenteredFirFilter(double[] values, double[] coef, double[] weights)
        {
            if (values == null || coef == null || coef.Length == 0)
                return values;
            int half = coef.Length - 1;
            var result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                double sum = 0, norm = 0;
                for (int k = -half; k <= half; k++)
                {
                    int j = i + k;
                    if (j < 0 || j >= values.Length)
                        continue;
                    double c = coef[half - Math.Abs(k)] * (weights != null ? weights[j] : 1.0);
                    sum += c * values[j];
                    norm += c;
                }
                result[i] = norm != 0 ? sum / norm : values[i];
            }
            return result;
        }
    }
}
