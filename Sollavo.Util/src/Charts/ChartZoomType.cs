/*
 * Lists which chart axes zooming applies to: none, X, Y, or both.
 */
namespace Sollavo.Util.Charts
{
    public enum ChartZoomType
    {
        None,
        XAxis,
        YAxis,
        Both
    }
}
