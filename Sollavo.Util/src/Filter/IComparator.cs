namespace Sollavo.Util.Filter
{
    /// <summary>
    /// Provides interface for defining a method that returns whether value1 and value2
    /// satisfy some comparison.
    /// </summary>
    public interface IComparator
    {
        /// <summary>
        /// Returns whether the given values satisfy some comparison operation
        /// </summary>
        /// <param name="value1">object to compare to</param>
        /// <param name="value2">object to compare against</param>
        /// <returns>true if the two objects have some predefined relationship.</returns>
        bool compare(object value1, object value2);
    }
}
