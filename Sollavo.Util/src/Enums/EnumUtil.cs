using System;
using System.ComponentModel;
using System.Reflection;

namespace Sollavo.Util.Enums
{
    /// <summary>
    /// Helper class for working with 'extended' enums using <see cref="DescriptionAttribute"/>
    /// attributes.
    /// </summary>
    [Serializable]
    public static class EnumUtil
    {
        /// <summary>
        /// Returns the 'friendly' description of the given enum value
        /// </summary>
        /// <param name="enumValue">Enumeration value</param>
        /// <returns>The Description value.</returns>
        public static String GetEnumDesc(Enum enumValue)
        {
            // Attributes are read from the field named by ToString(), so the value must equal one
            // declared member. Derived DescriptionAttribute instances are included because they
            // inherit the requested type.
            var attributes = (System.ComponentModel.DescriptionAttribute[])enumValue.GetType()
                .GetField(enumValue.ToString())
                .GetCustomAttributes(typeof (System.ComponentModel.DescriptionAttribute), false);
            try
            {
                if (attributes.Length > 0)
                {
                    if (attributes.Length == 1)
                    {
                        return attributes[0].Description;
                    }
                    // With several attributes, only ordinals of -1 or lower can be chosen. The
                    // lowest wins, and a later attribute wins a tie. If every ordinal is 0 or
                    // more, the member name is returned.
                    int ordinalValue = -1;
                    DescriptionAttribute desiredAttribute = null;
                    // The loop variable is this namespace's DescriptionAttribute. A plain
                    // System.ComponentModel one makes the cast throw, and the catch falls back to
                    // the member name.
                    foreach (DescriptionAttribute attr in attributes)
                    {
                        if (attr.Ordinal <= ordinalValue)
                        {
                            desiredAttribute = attr;
                            ordinalValue = attr.Ordinal;
                        }
                    }
                    if (desiredAttribute != null)
                    {
                        return desiredAttribute.Description;
                    }
                }
            }
            catch
            {}
            // Fallback when no description applies, for example a member with no attribute.
            return enumValue.ToString();
        }

        /// <summary>
        /// Returns the 'friendly' description of the given enum value for a specific ordinal.
        /// </summary>
        /// <param name="enumValue">Enumeration value</param>
        /// <param name="ordinal">Enum ordinal.</param>
        /// <returns>Description</returns>
        public static String GetEnumDesc(Enum enumValue, int ordinal)
        {
            // Only this namespace's DescriptionAttribute is counted here.
            var attributes = (DescriptionAttribute[])enumValue.GetType()
                                                                   .GetField(enumValue.ToString())
                                                                   .GetCustomAttributes(typeof(DescriptionAttribute), false);
            try
            {
                if (attributes.Length > 0)
                {
                    // A lone attribute is returned whatever its ordinal.
                    if (attributes.Length == 1)
                    {
                        return attributes[0].Description;
                    }
                    // The first attribute with exactly this ordinal wins. With none, the member
                    // name is returned.
                    foreach (DescriptionAttribute attr in attributes)
                    {
                        if (attr.Ordinal == ordinal)
                        {
                            return attr.Description;
                        }
                    }
                }
            }
            catch
            {}
            return enumValue.ToString();
        }
        
        /// <summary>
        /// Return the Enum value for a given 'friendly' description. 
        /// </summary>
        /// <typeparam name="T">Enum type.</typeparam>
        /// <param name="description">Description attribute value.</param>
        /// <returns>Enum value.</returns>
        public static T GetEnumValue<T> (String description)
            where T : struct
        {
            Type type = typeof(T);
            // The struct constraint also admits non-enum value types, so the enum requirement is
            // checked at run time.
            if (type.BaseType != typeof(System.Enum))
            {
                throw new ArgumentException("T must be of type System.Enum");
            }

            foreach (object val in Enum.GetValues(type))
            {
                // Exact, case-sensitive comparison, and the first member in value order wins. A
                // member without an attribute matches by its name. No match, or a null
                // description, returns default(T), which is the same as a member with value 0.
                if (GetEnumDesc((Enum)val).Equals(description))
                {
                    return (T)val;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Return the Enum value for a given 'friendly' description. 
        /// </summary>
        /// <typeparam name="T">Enum type.</typeparam>
        /// <param name="description">Description attribute value.</param>
        /// <param name="ordinal">Enum ordinal.</param>
        /// <returns>Enum value.</returns>
        public static T GetEnumValue<T>(String description, int ordinal)
            where T : struct
        {
            Type type = typeof(T);
            if (type.BaseType != typeof(System.Enum))
            {
                throw new ArgumentException("T must be of type System.Enum");
            }

            foreach (object val in Enum.GetValues(type))
            {
                // Same rules as above, using the description for the given ordinal.
                if (GetEnumDesc((Enum)val, ordinal).Equals(description))
                {
                    return (T)val;
                }
            }
            return default(T);
        }
    }

    /// <summary>
    /// Description attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class DescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// Ordinal -1 marks the default description. AllowMultiple lets a member carry one
        /// description per ordinal.
        /// </summary>
        private int m_ordinal;

        /// <summary>
        /// <see cref="DescriptionAttribute.Description"/>
        /// </summary>
        public override string Description
        {
            get { return base.Description; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DescriptionAttribute"/> class.
        /// </summary>
        /// <param name="description">The description.</param>
		public DescriptionAttribute(String description)
            : this(description, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DescriptionAttribute"/> class.
        /// for an ordinal.
        /// </summary>
        /// <param name="description">The description.</param>
        /// <param name="ordinal">Enum ordinal.</param>
        public DescriptionAttribute(String description, int ordinal) : base(description)
        {
            // Stores the ordinal that GetEnumDesc compares against.
            m_ordinal = ordinal;
        }

        /// <summary>
        /// Gets the ordinal of this attribute. 
        /// </summary>
        /// <value>The ordinal.</value>
        public int Ordinal
        {
            get { return m_ordinal; }
        }
    }
}
