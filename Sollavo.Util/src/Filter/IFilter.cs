namespace Sollavo.Util.Filter
{
    /// <summary>
    /// Provides interface for defining a method that returns whether an object
    /// passes a filter.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Returns whether the given object is contained in the filter
        /// </summary>
        /// <param name="o">object to test</param>
        /// <returns>true if the object passes the filter.</returns>
        bool contains(object o);
    }

}
