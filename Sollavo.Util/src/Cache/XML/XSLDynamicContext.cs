/*
 * Supplies an XsltContext that lets XPath expressions call a fixed set of date, string and
 * conditional helpers and read variables held in this object. Function and variable names are
 * matched case-insensitively, and prefixes are ignored when resolving either. On each call,
 * DynamicFunction turns the XPath arguments, including every node of a node-set, into one typed
 * array through TryChangeType and passes it to the static helper; failed conversions become
 * default values rather than errors. DynamicVariable picks its XPath type from its value's runtime
 * type, and unknown names resolve to a shared Missing variable that IsMissing detects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Sollavo.Util.Cache.XML
{
    public class XSLDynamicContext : XsltContext
    {
        /// <summary>
        /// Registers no functions, so ResolveFunction returns null for every name on an instance
        /// built this way.
        /// </summary>
        public XSLDynamicContext() : base(new NameTable())
        {
        }

        /// <summary>
        /// Registers no functions either; Clone relies on this so that copying its source's
        /// functions with Add cannot hit duplicate keys.
        /// </summary>
        public XSLDynamicContext(NameTable table) : base(table)        
        {        }

        /// <summary>
        /// Chains to the full constructor with a fresh NameTable, so this overload does register
        /// the helper functions.
        /// </summary>
        public XSLDynamicContext(XmlNamespaceManager context) : this(context, new NameTable())
        {

        }

        public XSLDynamicContext(XmlNamespaceManager context, NameTable table) : base(table)
        {
            // Atomizes both URIs in the table; the returned strings are used below only for value
            // comparison.
            object tXmlns = table.Add("http://www.w3.org/2000/xmlns/");
            object tXml = table.Add("http://www.w3.org/2000/xml/");
            if (context != null)
            {
                // Enumerating the manager yields its prefixes; each prefix's URI is copied into
                // this context unless it equals one of the two URIs above.
                foreach (string prefix in context)
                {
                    string ns = context.LookupNamespace(prefix);
                    if (!Object.Equals(ns, tXml) && !Object.Equals(ns, tXmlns))
                    {
                        base.AddNamespace(prefix, ns);
                    }
                }
            }

            // Each wrapper fixes the element type that arguments are converted to, e.g. IsActive
            // receives DateTime[] and IIF receives object[]; Dictionary.Add throws if the same
            // name, ignoring case, is registered twice.
            m_functions.Add("IsActive", new DynamicFunction<DateTime, bool>(IsActive));
            m_functions.Add("IsDateLaterThan", new DynamicFunction<DateTime, bool>(IsDateLaterThan));
            m_functions.Add("Today", new DynamicFunction<int, DateTime>(Today));
            m_functions.Add("Compare", new DynamicFunction<string, bool>(Compare));
            m_functions.Add("IsMissing", new DynamicFunction<object, bool>(IsMissing));
            m_functions.Add("WildCardMatch", new DynamicFunction<string, bool>(WildCardMatch));
            m_functions.Add("Match", new DynamicFunction<string, bool>(Match));
            m_functions.Add("MatchExact", new DynamicFunction<string, bool>(MatchExact));
            m_functions.Add("IIF", new DynamicFunction<object, object>(IIF));
            m_functions.Add("IsDateBetween", new DynamicFunction<object, bool>(IsDateBetween));
            m_functions.Add("IsValidDate", new DynamicFunction<DateTime, bool>(IsValidDate));
            m_functions.Add("AreDatesEqual", new DynamicFunction<DateTime, bool>(AreDatesEqual));
        }

        public override int CompareDocument(string baseUri, string nextbaseUri)
        {
            // Case-sensitive comparison under the invariant culture; negative, zero or positive as
            // with string.Compare.
            return string.Compare(baseUri, nextbaseUri, false, CultureInfo.InvariantCulture);
        }

        public override string LookupNamespace(string prefix)
        {
            // A prefix never atomized in the NameTable cannot be registered, so null is returned
            // early; otherwise the atomized instance is passed to the base lookup.
            string uri = NameTable.Get(prefix);
            if (uri == null)
                return null;

            return base.LookupNamespace(uri);
        }

        public override string LookupPrefix(string uri)
        {
            // Mirrors LookupNamespace: the URI must already be in the NameTable before the base
            // lookup runs.
            string prefix = NameTable.Get(uri);
            if (prefix == null)
                return null;

            return base.LookupPrefix(prefix);
        }

        public override bool PreserveWhitespace(XPathNavigator node)
        {
            // Whitespace is preserved for every node, with no per-node decision.
            return true;
        }

        public override bool Whitespace
        {
            get { return true; }
        }

        public static XPathExpression Compile(string xpath)
        {
            // The empty document only supplies a navigator to compile with; the resulting
            // expression has no context attached, and a syntax error surfaces from Compile.
            XmlDocument xmlDoc = new XmlDocument();
            return xmlDoc.CreateNavigator().Compile(xpath);
        }

        public void AddVariable(String name, Object value)
        {
            // Null values are rejected here, so every variable stored through this method holds a
            // non-null value.
            if(value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The indexer replaces any variable of the same name, ignoring case, with a fresh one
            // whose type comes from the new value.
            m_variables[name] = new DynamicVariable(name, value);
        }
        public void SetVariable(String name, Object value)
        {
            // An unknown name falls through to AddVariable, so a null value still throws here.
            if(!m_variables.ContainsKey(name))
            {
                AddVariable(name, value);
                return;
            }

            // An existing variable goes through the Value setter, which ignores null and may throw
            // on a type mismatch.
            m_variables[name].Value = value;
        }
        public bool HasVariable(String name)
        {
            return m_variables.ContainsKey(name);
        }
        
        public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] ArgTypes)
        {
            IXsltContextFunction function;
            // Prefix and argument types are ignored; TryGetValue leaves null for an unknown name,
            // which is what the method returns.
            m_functions.TryGetValue(name, out function);
            return function;
        }

        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            DynamicVariable variable;
            if(m_variables.TryGetValue(name, out variable))
            {
                return variable;
            }
            // Unknown names all share one Missing instance whose value is the MissingValue
            // sentinel.
            return DynamicVariable.Missing;
        }

        public XSLDynamicContext Clone()
        {
            // The clone shares this context's NameTable instance and starts with no variables.
            XSLDynamicContext clone = new XSLDynamicContext(NameTable as NameTable);

            // Enumerating the context yields its namespace prefixes; xml and xmlns are skipped
            // rather than added again.
            foreach(string prefix in this)
            {
                if(prefix == "xml" || prefix == "xmlns")
                {
                    continue;
                }
                clone.AddNamespace(prefix, LookupNamespace(prefix));
            }

            foreach(string key in m_functions.Keys)
            {
                // Function wrappers are shared by reference between the original and the clone.
                clone.m_functions.Add(key, m_functions[key]);
            }

            return clone;
        }

        /// <summary>
        /// Returns true if Today is between fromDate and toDate, or either fromDate or toDate is MinValue
        /// </summary>
        /// <param name="dates">fromDate and toDate</param>
        public static bool IsActive(DateTime[] dates)
        {
            // Any count other than two returns false.
            if (dates.Length == 2)
            {
                // Compared at day precision in UTC, so a toDate at midnight of the current UTC day
                // still counts as active.
                DateTime today = DateTime.UtcNow.Date; // Should suffice accurate to day level and not expose date and time.
                DateTime fromDate = dates[0];
                DateTime toDate = dates[1];

                // MinValue on either side acts as an open bound; an argument that failed to
                // convert also arrives as MinValue and is therefore treated as open.
                if ((fromDate == DateTime.MinValue || fromDate <= today) && 
                    (toDate == DateTime.MinValue || toDate >= today))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true if date1 is later than date2
        /// </summary>
        /// <param name="dates">date1 and date2</param>
        public static bool IsDateLaterThan(DateTime[] dates)
        {
            if (dates.Length == 2)
            {
                DateTime date1 = dates[0];
                DateTime date2 = dates[1];
                // Strict comparison including time of day, so equal dates return false.
                return date1 > date2;
            }
            return false;
        }

        public static bool AreDatesEqual(DateTime[] dates)
        {
            bool isEqual = false;
            // MinValue marks that no previous date has been seen yet. Traces: [d, d] gives true; a
            // single date gives false since no pair is compared; [MinValue, d] skips the
            // comparison and gives false; [d, d, e] ends false at the third date.
            DateTime lastDate = DateTime.MinValue;
            foreach (DateTime date in dates)
            {
                if(lastDate != DateTime.MinValue)
                {
                    // Equals compares full ticks, so two dates on the same day with different
                    // times are not equal.
                    isEqual = lastDate.Equals(date);
                    if(!isEqual)
                    {
                        break;
                    }
                }
                lastDate = date;
            }
            return isEqual;
        }

        public static bool IsValidDate(DateTime[] dates)
        {
            bool isValid = false;
            // An empty array gives false; otherwise every date must differ from MinValue, which is
            // also what failed conversions produce.
            if (dates.Length > 0)
            {
                isValid = true;
                foreach (DateTime date in dates)
                {
                    isValid = isValid && date != DateTime.MinValue;
                }
            }
            return isValid;
        }

        public static bool IsDateBetween(object[] parameters)
        {
            // Exactly three arguments are required; any other count returns false.
            if (parameters.Length == 3)
            {
                DateTime currentDate, fromDate;
                // Failed conversions leave MinValue in currentDate or fromDate without raising an
                // error.
                DynamicFunction<object, bool>.TryChangeType(parameters[0], out currentDate);
                DynamicFunction<object, bool>.TryChangeType(parameters[1], out fromDate);

                // A missing third argument selects OneYear; otherwise it is taken as a count of
                // days, and Convert.ToInt32 throws on non-numeric text.
                BaseTypes.DateRangePeriod period =
                    IsMissing(parameters[2]) ? BaseTypes.DateRangePeriod.OneYear :
                    BaseTypes.DateRangePeriod.Parse(new BaseTypes.DateRangePeriod.TimeSpan(Convert.ToInt32(parameters[2]), BaseTypes.DateRangePeriod.Quantum.Days));

                // The period builds the range starting from fromDate, and Contains decides the
                // result.
                BaseTypes.DateRange range = period.getFromDateRange(fromDate);
                return range.Contains(currentDate);
            }

            return false;
        }
        /// <summary>
        /// Alternative to XPath today() function that allows for an offset: to compare with calendar dates that do not include the time of day portion.
        /// <param name="offset">Number of days forward (positive integer) or back (negative integer) from today</param>
        /// </summary>
        // example <xsl:when test="df:IsDateLaterThan(Date, df:Today(-3))">
        public static DateTime Today(int[] offset)
        {
            // UTC date at midnight, so comparisons against calendar dates ignore time of day.
            DateTime date = DateTime.UtcNow.Date;

            // The offset is applied only when exactly one value is given; e.g. -3 yields three
            // days before the current UTC date.
            if (offset.Length == 1)
            {
                date = date.AddDays(offset[0]);
            }
            return date;
            
        }

        /// <summary>
        /// Compare two string values
        /// </summary>
        public static bool Compare(string[] values)
        {
            bool result = false;
            if (values.Length == 2)
            {
                string value1 = values[0];
                string value2 = values[1];
                // Both null compares equal and exactly one null compares unequal; otherwise the
                // comparison is ordinal and ignores case.
                if (value1 != null && value2 != null)
                {
                    result = value1.Equals(value2, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    result = (value1 == value2);
                }
            }
            return result;
        }

        /// <summary>
        /// used to set sortorder to ascending (default) or descending
        /// </summary>
        public static string SortOrder(bool[] ascending)
        {
            XmlSortOrder result = XmlSortOrder.Ascending; // can also do Descending
            // An empty array or true keeps Ascending; the enum name is returned, i.e. "Ascending"
            // or "Descending".
            if (ascending.Length > 0)
            {
                if (ascending[0] == false)
                {
                    result = XmlSortOrder.Descending;
                }
            }

            return result.ToString();
        }
        public static object IIF(object[] parameters)
        {
            object result = null;
            if(parameters.Length == 3)
            {
                // Only a boxed bool true selects the second argument; anything else, including the
                // string "true", selects the third.
                if((parameters[0] is bool && (bool)parameters[0]))
                {
                    result = parameters[1];
                }
                else
                {
                    result = parameters[2];
                }
            }

            return result;
        }
        /// <summary>
        /// Checks if all parameters are MissingValue. Returns false if all parameters not missing.
        /// </summary>
        /// <param name="values"></param>
        public static bool IsMissing(object[] values)
        {
            // An empty array returns false; otherwise the loop stops at the first value that is
            // not the sentinel, so true means every value is missing.
            bool result = false;
            foreach (object value in values)
            {
                result = IsMissing(value);
                if(!result)
                {
                    break;
                }
            }

            return result;
        }

        private static bool IsMissing(object value)
        {
            // Compares by reference because one side is typed object, so only the shared sentinel
            // instance counts, not another string with the same text.
            return value == DynamicVariable.MissingValue;
        }

        /// <summary>
        /// Regex.Escape leaves _ and % unchanged, so IsWildcardMatch replaces the literal
        /// characters in the escaped pattern.
        /// </summary>
        private static string SINGLE_CHAR_WILDCARD_REGEX = Regex.Escape("_");
        private static string MULTIPLE_CHAR_WILDCARD_REGEX = Regex.Escape("%");
        /// <summary>
        /// Returns true if any value before the last one matches the wildcard pattern given as the last value ('_' for one character, '%' for any characters), or if the pattern is empty
        /// </summary>
        /// <param name="values"></param>
        public static bool WildCardMatch(string[] values)
        {
            bool result = false;
            if(values.Length >= 2)
            {
                // The last value is the pattern; a null or empty pattern matches whenever at least
                // two values are given.
                string value2 = values[values.Length - 1];
                if(string.IsNullOrEmpty(value2))
                {
                    return true;
                }
                for(int i = 0; i < values.Length - 1; i++)
                {
                    string value1 = values[i];
                    // Null or empty candidates are skipped. Example: ["abc", "a%"] matches, while
                    // ["abc", "a_"] does not because _ stands for exactly one character.
                    if (!string.IsNullOrEmpty(value1))
                    {
                        if (IsWildcardMatch(value1, value2))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        public static bool Match(string[] values)
        {
            bool result = false;
            if (values.Length >= 2)
            {
                string value2 = values[values.Length - 1];
                // Unlike WildCardMatch, an empty pattern here returns false. Example: ["Hello
                // World", "world"] is true because containment ignores case.
                if (!string.IsNullOrEmpty(value2))
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        string value1 = values[i];
                        if (value1 != null && value1.IndexOf(value2, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        public static bool MatchExact(string[] values)
        {
            bool result = false;
            // The pattern must be non-null and non-empty; true when any earlier value equals it,
            // ignoring case.
            if (values.Length >= 2 && values[values.Length - 1] != null)
            {
                string value2 = values[values.Length - 1];
                if (!string.IsNullOrEmpty(value2))
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        string value1 = values[i];
                        if (value1 != null)
                        {
                            result = value1.Equals(value2, StringComparison.OrdinalIgnoreCase);
                            if (result)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        private static bool IsWildcardMatch(string testString, string patternString)
        {
            // Escaping first keeps other regex characters literal. Example: "a.b%" becomes
            // "^a\.b.*$", anchored at both ends and case-insensitive.
            string regexPattern = Regex.Escape(patternString);
            regexPattern = regexPattern.Replace(SINGLE_CHAR_WILDCARD_REGEX, ".");
            regexPattern = "^" + regexPattern.Replace(MULTIPLE_CHAR_WILDCARD_REGEX, ".*") + "$";
            return Regex.IsMatch(testString, regexPattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Adapts a static helper that takes one array to the XPath function interface, deriving
        /// argument and return types from the wrapped method's signature.
        /// </summary>
        internal class DynamicFunction<T, TResult> : IXsltContextFunction
        {
            public DynamicFunction(Func<T[], TResult> func)
            {
                m_function = func;
                List<XPathResultType> paramTypes = new List<XPathResultType>();
                // Every registered helper takes a single array parameter, so this produces one
                // entry per function.
                foreach(ParameterInfo parameter in func.Method.GetParameters())
                {
                    paramTypes.Add(getResultType(parameter.ParameterType));
                }
                m_paramTypes = paramTypes.ToArray();

                // Maps the helper's return type, e.g. bool to Boolean, DateTime to String and
                // object to Any.
                m_returnType = getResultType(func.Method.ReturnType);
            }

            public Object Function 
            { 
                get { return m_function;}
            }

            private Func<T[], TResult> m_function;
            private XPathResultType[] m_paramTypes;
            private XPathResultType m_returnType = XPathResultType.Any;
            XPathResultType[] IXsltContextFunction.ArgTypes
            {
                get { return m_paramTypes; }
            }

            Object IXsltContextFunction.Invoke(XsltContext xsltContext, object[] args, XPathNavigator docContext)
            {
                T defaultValue = default(T);
                T paramValue = defaultValue;

                // Flattens the arguments: a non-empty node-set adds one value per node, from the
                // node's string value, while other arguments add one value each.
                List<T> paramValues = new List<T>(args.Length);
                foreach (Object arg in args)
                {
                    Object argValue;
                    XPathNodeIterator nodeIterator = (argValue = arg) as XPathNodeIterator;
                    if (nodeIterator != null)
                    {
                        if (nodeIterator.Count > 0)
                        {
                            while (nodeIterator.MoveNext())
                            {
                                paramValue = defaultValue;
                                argValue = nodeIterator.Current.Value;
                                TryChangeType<T>(argValue, out paramValue);
                                paramValues.Add(paramValue);
                            }
                            continue;
                        }
                        // An empty node-set becomes null, which TryChangeType turns into one
                        // default(T) entry.
                        argValue = null;
                    }
                    paramValue = defaultValue;
                    // A failed conversion adds default(T): MinValue for DateTime, false for bool,
                    // null for string and object, 0 for int.
                    TryChangeType<T>(argValue, out paramValue);
                    paramValues.Add(paramValue);
                }

                return m_function.Invoke(paramValues.ToArray());
            }

            int IXsltContextFunction.Maxargs
            {
                // Minargs and Maxargs both equal the wrapped method's parameter count, which is
                // one for every helper registered here.
                get { return m_paramTypes.Length; }
            }

            int IXsltContextFunction.Minargs
            {
                get { return m_paramTypes.Length; }
            }

            XPathResultType IXsltContextFunction.ReturnType
            {
                get { return m_returnType; }
            }

            private static XPathResultType getResultType(Type t)
            {
                XPathResultType xPathResultType = XPathResultType.Any;
                // Switches on the type's simple name, so an array parameter matches only through
                // its "String[]" name.
                switch(t.Name)
                {
                    case "String":
                    case "String[]":
                    case "DateTime":
                        xPathResultType = XPathResultType.String;
                        break;
                    case "Boolean":
                        xPathResultType = XPathResultType.Boolean;
                        break;
                    case "XPathNavigator":
                        xPathResultType = XPathResultType.String;
                        break;
                    case "XPathNodeIterator":
                        xPathResultType = XPathResultType.NodeSet;
                        break;
                    case "Double":
                        xPathResultType = XPathResultType.Number;
                        break;
                    default:
                        // Yields Number only when the Type object for IConvertible is itself an
                        // instance of t; otherwise the type stays Any.
                        if(t.IsInstanceOfType(typeof(IConvertible)))
                        {
                            xPathResultType = XPathResultType.Number;
                        }                        
                        break;
                }

                return xPathResultType;
            }

            /// <summary>
            /// Null, non-IConvertible values and failed conversions (unparseable text, overflow)
            /// return false and leave default(T0).
            /// </summary>
            public static bool TryChangeType<T0>(Object value, out T0 newValue)
            {
                Type t0 = typeof(T0);
                newValue = default(T0);
                if (value == null) { return false; }
                if (!(value is IConvertible)) { return false; }
                try
                {
                    // Convert.ChangeType without a format provider parses with the current
                    // culture, so date and number text follows that culture.
                    newValue = (T0)Convert.ChangeType(value, t0);
                }
                catch (FormatException) { return false; }
                catch (OverflowException) { return false; }
                catch (InvalidCastException) { return false; }
                return true;
            }
        }

        /// <summary>
        /// Variable whose XPath type is chosen from the runtime type of the current value.
        /// </summary>
        internal class DynamicVariable : IXsltContextVariable
        {
            /// <summary>
            /// Sentinel value held by Missing; IsMissing recognizes this exact instance.
            /// </summary>
            internal static readonly String MissingValue = "MissingValue";
            internal static readonly DynamicVariable Null = new DynamicVariable("Null", null);
            internal static readonly DynamicVariable Missing = new DynamicVariable("Missing", MissingValue);

            public DynamicVariable(String name, Object value)
            {
                _name = name;
                _value = value;
                // Strings are checked before the IConvertible branch, so numeric-looking text
                // stays a string.
                if (value is string)
                {
                    _type = XPathResultType.String;
                }
                else if (value is bool)
                {
                    _type = XPathResultType.Boolean;
                }
                else if (value is XPathNavigator)
                {
                    _type = XPathResultType.String;
                }
                else if (value is XPathNodeIterator)
                {
                    _type = XPathResultType.NodeSet;
                }
                else if (value is double)
                {
                    _type = XPathResultType.Number;
                }
                else if (value is IConvertible)
                {
                    try
                    {
                        // Other convertible values are stored as double, e.g. int 5 becomes 5.0 of
                        // type Number; a DateTime cannot convert, keeps its original value and
                        // gets type Any.
                        _value = Convert.ToDouble(value);
                        _type = XPathResultType.Number;
                    }
                    catch (FormatException)
                    {
                        _type = XPathResultType.Any;
                    }
                    catch (OverflowException)
                    {
                        _type = XPathResultType.Any;
                    }
                    catch (InvalidCastException)
                    {
                        _type = XPathResultType.Any;
                    }
                }
                else if (value != null)
                {
                    _type = XPathResultType.Any;
                }
                else
                {
                    _type = XPathResultType.Any;
                }
            }
            public Object Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    // Allow null since there is currently no way to unset a variable in the current Context interface.
                    if (value != null && _value != null)
                    {
                        Type newvaluetype = value.GetType();
                        Type existingtype = _value.GetType();
                        // Throws only when the types differ and neither side is numeric, so a
                        // number may be replaced by a string and a string by an int, but a string
                        // by a bool throws.
                        if (newvaluetype != existingtype &&
                           (this.IsNumeric(value) == false) && (this.IsNumeric(_value) == false))
                        {
                            throw new ArgumentException(String.Format("Types do not match {0}, {1}", newvaluetype, existingtype));
                        }
                        // Rebuilding through the constructor reapplies the type mapping, e.g. an
                        // int replacing 5.0 is stored as a double.
                        DynamicVariable typed = new DynamicVariable(_name, value);
                        _value = typed._value;
                        _type = typed._type;
                    }
                }
            }


            XPathResultType IXsltContextVariable.VariableType
            {
                get
                {
                    return _type;
                }
            }

            object IXsltContextVariable.Evaluate(XsltContext context)
            {
                // Returns the stored value, so integers added as variables reach XPath as doubles.
                return this._value;
            }

            bool IXsltContextVariable.IsLocal
            {
                get
                {
                    return false;
                }
            }

            bool IXsltContextVariable.IsParam
            {
                get
                {
                    return false;
                }
            }

            private bool IsNumeric(object o)
            {
                Type t = o.GetType();

                // Primitive types other than bool count as numeric, char included; enums never do.
                return (t.IsPrimitive && t.IsValueType && !t.IsEnum && !(o is bool));
            }

            private string _name;
            private Object _value;
            private XPathResultType _type;
        }
        /// <summary>
        /// Names ignore case, so SetVariable("Foo") updates a variable added as "foo"; Clone does
        /// not copy this dictionary.
        /// </summary>
        IDictionary<String, DynamicVariable> m_variables = new Dictionary<String, DynamicVariable>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filled only by the namespace-manager constructor and by Clone.
        /// </summary>
        IDictionary<String, IXsltContextFunction> m_functions = new Dictionary<String, IXsltContextFunction>(StringComparer.OrdinalIgnoreCase);
    }
}
