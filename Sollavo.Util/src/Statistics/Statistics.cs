/*
 * Normal-distribution helpers and basic sample statistics, all static and stateless.
 * distributionFunction gives either the cumulative probability or the density of a normal
 * distribution with a given mean and standard deviation, and normSDist fixes it to mean 0 and
 * deviation 1. normSInv goes the other way, from a probability to a standard score. mean feeds
 * standardDeviation and covariance, which both divide by n - 1.
 */
using System;

namespace Sollavo.Util.Statistics
{
    public class Statistics
    {
        public Statistics()
        {
        }

        /// <summary>
        /// Both branches work in double but return a float, so results carry single precision. A
        /// stddev of zero divides by zero in either branch.
        /// </summary>
        public static float distributionFunction(double x, double mean, double stddev, bool cumulative)
        {
            double retVal;

            if (cumulative)
            {
                // Standardise x so the rest works on a unit normal; e.g. x = 12, mean = 10, stddev
                // = 2 gives 1.
                x = (x - mean) / stddev;
                double t;
                double z = Math.Abs(x) / Math.Sqrt(2);
                t = 1.0 / (1.0 + 0.5 * z);
                // The tail value for |x| is a polynomial in t, nested by multiplication, inside an
                // exponential. At x = 0, z = 0 and t = 1, the coefficients add up to about
                // 1.26551226, the exponent is nearly zero and ans is about 0.5, so normSDist(0) is
                // about 0.5.
                double ans = t * Math.Exp(-z * z - 1.26551223 + t * (1.00002368 + t * (0.37409196 + t * (0.09678418 + t * (-0.18628806 + t * (0.27886807 + t * (-1.13520398 + t * (1.48851587 + t * (-0.82215223 + t * (0.17087277)))))))))) / 2.0;
                // Only one tail is computed, so symmetry supplies the other: at or below the mean
                // ans is used as is, above it the complement 1 - ans.
                if (x <= 0)
                {
                    retVal = ans;
                }
                else
                {
                    retVal = 1 - ans;
                }
            }
            else
            {
                // Density branch: exp of minus the squared distance from the mean over twice the
                // variance, divided by stddev times the square root of the fixed constant.
                retVal = Math.Exp(-(Math.Pow(x - mean, 2.0) / (2 * Math.Pow(stddev, 2.0)))) / (stddev * Math.Sqrt(6.283185307179586));
            }

            return Convert.ToSingle(retVal);
        }

        public static float normSDist(double x)
        {
            return distributionFunction(x, 0, 1, true);
        }

        /// <summary>
        /// The probability is split into a lower tail, a central band and an upper tail, each with
        /// its own ratio of nested polynomials. p must lie strictly between 0 and 1; at 0, at 1 or
        /// beyond, the logarithm or the infinite q leaves NaN.
        /// </summary>
        public static float normSInv(double p)
        {
            double[] a = {-39.69683028665376, 220.9460984245205, -275.9285104469687,
						138.357751867269, -30.66479806614716, 2.506628277459239};

            double[] b = {-54.47609879822406, 161.5858368580409, -155.6989798598866,
						66.80131188771972, -13.28068155288572};

            double[] c = {-0.007784894002430293, -0.3223964580411365, -2.400758277161838,
						-2.549732539343734, 4.374664141464968, 2.938163982698783};

            double[] d = {0.007784695709041462, 0.3224671290700398, 2.445134137142996, 3.754408661907416};

            double plow = 0.02425;
            double phigh = 1 - plow;
            double q;
            double x;

            // Lower tail: q grows as p shrinks, and the result is negative.
            if (p < plow)
            {
                q = Math.Sqrt(-2 * Math.Log(p));
                x = (((((c[0] * q + c[1]) * q + c[2]) * q + c[3]) * q + c[4]) * q + c[5]) /
                    ((((d[0] * q + d[1]) * q + d[2]) * q + d[3]) * q + 1);
            }
            else if (phigh < p)
            {
                // Mirrors the lower tail through 1 - p, with the sign flipped so the result is
                // positive.
                q = Math.Sqrt(-2 * Math.Log(1 - p));
                x = -(((((c[0] * q + c[1]) * q + c[2]) * q + c[3]) * q + c[4]) * q + c[5]) /
                    ((((d[0] * q + d[1]) * q + d[2]) * q + d[3]) * q + 1);
            }
            else
            {
                // q is centred on 0.5, so p = 0.5 gives q = 0 and a result of exactly 0.
                q = p - 0.5;
                double r = q * q;
                x = (((((a[0] * r + a[1]) * r + a[2]) * r + a[3]) * r + a[4]) * r + a[5]) * q /
                    (((((b[0] * r + b[1]) * r + b[2]) * r + b[3]) * r + b[4]) * r + 1);
            }
            // The double is narrowed to float by formatting it as text and parsing that text back.
            return Single.Parse(x.ToString());
        }
        /// <summary>
        /// An empty array gives 0 / 0, which is NaN.
        /// </summary>
        public static double mean(double[] samples)
        {
            int n = samples.Length;
            double sum = 0;
            for (int i = 0; i < n; i++)
            {
                sum += samples[i];
            }
            return sum / n;
        }

        public static double standardDeviation(double[] samples)
        {
            int n = samples.Length;
            double sampleMean = mean(samples);
            double sum = 0; // sum of square deviations
            for (int i = 0; i < n; i++)
            {
                double sqr = Math.Pow((samples[i] - sampleMean), 2);
                sum += sqr;
            }
            // With a single sample this is 0 / 0, so NaN. Example: {2, 4, 6} has mean 4, squared
            // deviations that add up to 8, and a result of sqrt(8 / 2) = 2.
            return Math.Sqrt(sum / (n - 1));
        }

        public static double covariance(double[] samples1, double[] samples2)
        {
            int n = samples1.Length;
            // Samples are paired by index, so unequal lengths are refused before any sum is taken.
            if (samples2.Length != n)
            {
                throw new Exception("Cannot calculate covariance as size of samples does not match");
            }
            double sum = 0;
            double mean1 = mean(samples1);
            double mean2 = mean(samples2);

            for (int i = 0; i < n; i++)
            {
                sum += (samples1[i] - mean1) * (samples2[i] - mean2);
            }
            // E.g. {1, 2, 3} against {2, 4, 6} gives (2 + 0 + 2) / 2 = 2.
            return (sum / (n - 1));
        }

    }
}
