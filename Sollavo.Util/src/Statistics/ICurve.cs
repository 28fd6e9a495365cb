namespace Sollavo.Util.Statistics
{
    /// <summary>
    /// This interface can be used for modelling a curve.
    /// These curves can then be added or multiplied together.
    /// Examples of curves are equations of lines (y=mx+c)
    /// or disributions (e.g. the normal distribution)
    /// or piece wise linear model with a finte set of point.
    /// Curves simply map x values (input) to y values (output).
    /// </summary>
    public interface ICurve
    {
        /// <summary>
        /// Given an x value return a y value.
        /// </summary>
        double getYValue(double xValue);
    }
}
