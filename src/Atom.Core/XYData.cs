namespace Atom.Core
{
    /// <summary>
    /// A curve: values Y at increasing abscissas X.
    /// </summary>
    public class XYData
    {
        public XYData(double[] x, double[] y)
        {
            X = x;
            Y = y;
        }

        public double[] X { get; }

        public double[] Y { get; }

        /// <summary>
        /// The curve read every <paramref name="step"/> from start to end, by linear interpolation
        /// (held constant beyond its ends).
        /// </summary>
        public static XYData SampleLinear(XYData data, double step, double start, double end)
        {
            var xs = new List<double>();
            var ys = new List<double>();
            if (data?.X == null || data.Y == null || data.X.Length == 0 || step <= 0)
                return new XYData(xs.ToArray(), ys.ToArray());

            int j = 0;
            for (double x = start; x <= end; x += step)
            {
                while (j < data.X.Length - 1 && data.X[j + 1] < x)
                    j++;
                double y;
                if (x <= data.X[0])
                    y = data.Y[0];
                else if (j >= data.X.Length - 1)
                    y = data.Y[data.X.Length - 1];
                else
                {
                    double dx = data.X[j + 1] - data.X[j];
                    y = dx == 0 ? data.Y[j] : data.Y[j] + (data.Y[j + 1] - data.Y[j]) * (x - data.X[j]) / dx;
                }
                xs.Add(x);
                ys.Add(y);
            }
            return new XYData(xs.ToArray(), ys.ToArray());
        }
    }
}
