namespace CyvaVan.Common
{
    /// <summary>
    /// Linear interpolation over a curve given as parallel arrays of points. Below the first point
    /// the first value is used, above the last point the last value.
    /// </summary>
    public static class TwoArraysInterpolationHelper
    {
        public static int Interpolate(int[] xs, int[] ys, int x)
        {
            if (x <= xs[0])
            {
                return ys[0];
            }
            for (int i = 1; i < xs.Length; i++)
            {
                if (x <= xs[i])
                {
                    if (xs[i] == xs[i - 1])
                    {
                        return ys[i];
                    }
                    return ys[i - 1] + (ys[i] - ys[i - 1]) * (x - xs[i - 1]) / (xs[i] - xs[i - 1]);
                }
            }
            return ys[xs.Length - 1];
        }
    }
}
