/*
 * Checks the statistics helpers against known values: the standard normal distribution and its
 * inverse at common quantiles, a normal density at its mean, standard deviation and covariance,
 * and simple curves plus a piecewise linear interpolated set.
 */
using Sollavo.Util.Statistics;
using Xunit;

namespace SollavoTalvelix.Tests.UtilB
{
    public class StatisticsTests
    {
        [Fact]
        public void NormalDistributionAndItsInverse()
        {
            Assert.Equal(0.5f, Statistics.normSDist(0), 4);
            Assert.Equal(0.975f, Statistics.normSDist(1.96), 4);
            Assert.Equal(0.025f, Statistics.normSDist(-1.96), 4);
            Assert.Equal(0.3989f, Statistics.distributionFunction(10, 10, 1, false), 4);
            Assert.Equal(1.96f, Statistics.normSInv(0.975), 3);
            Assert.Equal(0f, Statistics.normSInv(0.5), 6);
            Assert.Equal(-2.3263f, Statistics.normSInv(0.01), 3);
            Assert.Equal(2.3263f, Statistics.normSInv(0.99), 3);
            // Both divide by n - 1. For {2,4,6} the squared deviations sum to 8, 8 / 2 = 4 and the
            // root is 2. For the covariance the deviation products 2 + 0 + 2 = 4, divided by 2,
            // give 2.
            Assert.Equal(2.0, Statistics.standardDeviation(new double[] { 2, 4, 6 }), 10);
            Assert.Equal(2.0, Statistics.covariance(new double[] { 1, 2, 3 }, new double[] { 2, 4, 6 }), 10);
            Assert.ThrowsAny<System.Exception>(() => Statistics.covariance(new double[] { 1 }, new double[] { 1, 2 }));
        }

        [Fact]
        public void CurvesAndInterpolation()
        {
            // 1·2² + 2·2 + 3 = 17, so the coefficients run from the squared term down.
            Assert.Equal(17, new QuadraticFunction(1, 2, 3).getYValue(2));
            Assert.Equal(1 + 2 * System.Math.E, new ExponentialFunction(1, 2, 1).getYValue(1), 10);

            var set = new InterpolatedSet();
            set.addPoint(4, 30);
            set.addPoint(0, 10);
            set.addPoint(8, 10);
            // Points are sorted by x whatever the order they were added in. The value at 6 lies
            // halfway between (4,30) and (8,10), giving 20. Outside the range the end values hold.
            Assert.Equal(15, set.getYValue(1));
            Assert.Equal(20, set.getYValue(6));
            Assert.Equal(30, set.getYValue(4));
            Assert.Equal(10, set.getYValue(-5));
            Assert.Equal(10, set.getYValue(100));
        }
    }
}
