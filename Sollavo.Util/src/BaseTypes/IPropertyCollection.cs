using System.Collections;

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// Implemented by objects that have a set of properties that allows a small number of attributes to be added
    /// </summary>
    public interface IPropertyCollection
    {
        /// <summary>
        /// Returns the value for the property
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        object getValue(string propertyName);

        /// <summary>
        /// Returns the collection of property names
        /// </summary>
        ICollection Names { get; }


        /// <summary>
        /// Returns the collection of property values
        /// </summary>
        ICollection Values { get; }
    }
}
