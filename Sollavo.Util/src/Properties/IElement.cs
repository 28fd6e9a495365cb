using System;

namespace Sollavo.Util.Properties
{
    /// <summary>
    /// Defines a version introduction or alteration event
    /// </summary>
    public interface IElement
    {
        // the version introduced at
        System.Version VersionIntroduced { get; set; }
        
        // version altered at
        System.Version VersionAltered { get; set; }

        // version required to access
        System.Version VersionRequired { get; set; }

        // the product to which these versions are aligned
        String Product { get; set; }

        /// <summary>
        /// Links elements into a tree; nothing here stops a cycle.
        /// </summary>
        IElement Parent { get; set; }

        /// <summary>
        /// Nullable, so null means not set, which differs from an explicit false.
        /// </summary>
        bool? Hidden { get; set; }

        // a comma separated list of permitted client types
        String ClientType { get; set; }

        // whether or not the client type is permitted
        Boolean ClientTypePermitted(String clientType);

        /// <summary>
        /// Nullable for the same reason as Hidden.
        /// </summary>
        bool? SingleDateOnly { get; set; }

        // date restriction name for client to use
        String DateRestrictionName { get; set; }

        // the category of the element, has consumer meaning behind it
        String Category { get; set; }
    }
}
