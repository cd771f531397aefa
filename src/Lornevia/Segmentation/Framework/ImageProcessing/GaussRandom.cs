using System;

namespace Lornevia.Segmentation.Framework.ImageProcessing
{
    public class GaussRandom : Random
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GaussRandom"/> class.
        /// </summary>
        /// <param name="seed">The seed.</param>
        public GaussRandom(int seed)
            : base(seed)
        {
        }
        /// <summary>
        /// Nexts the gaussian.
        /// </summary>
        /// <param name="mean">The mean.</param>
        /// <param name="sigma">The sigma.</param>
        /// <returns></returns>
        public double NextGaussian(double mean, double sigma)
        {
            // The uniform sample is turned into a standard normal value by the inverse cumulative
            // function, then shifted by mean and scaled by sigma.
            return mean + CumulativeGaussian(this.NextDouble()) * sigma;
        }
        private static double CumulativeGaussian(double p)
        {
            bool reflect = false;
            // Only the lower half is evaluated; values above 0.5 are folded over and the sign is
            // flipped at the end.
            if (p > 0.5) { p = 1 - p; reflect = true; }
            // NextDouble can return 0, which makes 1/(p*p) infinite, so v is infinite too.
            double v = Math.Sqrt(Math.Log(1 / (p * p)));
            double v2 = v * v;
            double v3 = v2 * v;
            double ret = v - (c0 + c1 * v + c2 * v2) / (1 + d1 * v + d2 * v2 + d3 * v3);
            return reflect == false ? ret : -ret;
        }

        private const double c0 = 2.515517;
        private const double c1 = 0.802853;
        private const double c2 = 0.010328;
        private const double d1 = 1.432788;
        private const double d2 = 0.189269;
        private const double d3 = 0.001308;
    }
}
