using System;

namespace CyvaVan.Common.Shared.Utils
{
    public class DeviationGenerator
    {
        /// <summary>
        /// The fixed seed gives the same deviation sequence on every run.
        /// </summary>
        private Random rand = new Random(42);

        private static DeviationGenerator instance = new DeviationGenerator();

        public static double Generate(double val, double k = 0.1)
        {
            // Random is not thread safe, so access through the shared instance is serialized.
            lock (instance)
            {
                return instance.GenerateDeviated(val, k);
            }
        }

        /// <summary>
        /// Returns a double value based on the input value. The returned value differs from the
        /// input by no more than k/2 percentage of the original value.
        /// </summary>
        /// <param name="val">the original value</param>
        /// <param name="k">a value indicating the percentage of allowed deviation from 
        /// the original value. Should be [0, 1).</param>
        public double GenerateDeviated(double val, double k = 0.1)
        {
            // The offset is (r - 0.5) * k * val with r in [0, 1). For val 100 and k 0.1 the result
            // falls in [95, 105). A negative val flips the direction of the offset.
            return ((rand.NextDouble() - 0.5) * k * val) + val;
        }
    }
}
