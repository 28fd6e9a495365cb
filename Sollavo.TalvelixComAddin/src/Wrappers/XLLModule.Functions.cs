using System;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using Excel = Microsoft.Office.Interop.Excel;

namespace Sollavo.TalvelixComAddin.Wrappers
{
    #region Functions

    /// <summary>
    /// This contains all of the functions to be called from Excel.
    /// </summary>
    public partial class XLLModule : AddinExpress.MSO.ADXXLLModule
    {
        /// <summary>
        /// Private class for containing XLL functions
        /// </summary>
        internal static class XLLContainer
        {
            #region Constants

            // Set as a constant for now
            private const string LOG_APP_NAME = "GARRALINCalderaAddin";

            private const string TOOLKIT_CATEGORY = "GARRALIN Caldera Toolkit";

            // core data types
            private const string GROUP_DATA = "GroupData";
            private const string CLIENT_DATA = "ClientData";
            private const string CLIENT_VARIANCE_DATA = "ClientVarianceData";
            private const string IM_DATA = "IMData";

            private const string PUBLIC_DATA = "PublicData";
            private const string RATES_DATA = "Rates";

            // other/support methods
            private const string SYSINFO = "SysInfo";

            private const string ACCOUNT_PERFORMANCE = "AccountPerformance";
            private const string INTRADAY = "Intraday";
            private const string PENDING = "Pending";
            private const string LOGOUT = "Logout";
            private const string LOGIN = "Login";
            private const string REFRESH = "Refresh";
            private const string RTD_VALUE = "RTD";
            private const string RTD_SERVER = "GARRALINCalderaRtdServer";

            #endregion

            #region Fields

            private static System.Reflection.BindingFlags m_bindingFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                                    System.Reflection.BindingFlags.InvokeMethod;
            private static System.Globalization.CultureInfo m_cultureUS = new System.Globalization.CultureInfo("en-US");
            private static System.Type m_worksheetFunctionType;
            private static Sollavo.TalvelixClientCommon.RtdLogging m_logging;

            #endregion

            #region Properties

            /// <summary>
            /// Gets the current add-in instance
            /// </summary>
            internal static XLLModule Module
            {
                get { return ADXXLLModule.CurrentInstance as XLLModule; }
            }

            #endregion

            #region Methods

            private static object DateFromObject(object date)
            {
                object dateOut = null;

                if (date == null || date is System.Reflection.Missing)
                {
                    dateOut = System.Reflection.Missing.Value;
                }
                else
                {
                    System.TypeCode typeCode = System.Type.GetTypeCode(date.GetType());
                    switch (typeCode)
                    {
                        case System.TypeCode.Double:
                            dateOut = DateTime.FromOADate((double)date);
                            break;
                        case System.TypeCode.DateTime:
                            dateOut = (DateTime)date;
                            break;
                        case System.TypeCode.String:
                            DateTime dateIn;
                            if (!DateTime.TryParse((string)date, out dateIn))
                            {
                                dateOut = (string)date;
                            }
                            else
                            {
                                dateOut = dateIn;
                            }
                            break;
                        default:
                            dateOut = System.Reflection.Missing.Value;
                            break;
                    }
                }

                return dateOut;
            }

            private static object RTD(RtdParameters paramSet)
            {
                return RTD(paramSet.MethodType, paramSet.FieldName, paramSet.Date, paramSet.Modifier, paramSet.Filter, paramSet.Identifiers);
            }

            private static object RTD(object methodName, object fieldName, object date, object modifier, object filter, System.Collections.Generic.Dictionary<string, string> identifiers)
            {
                object rtn = null;

                fieldName = fieldName == null ? System.Reflection.Missing.Value : fieldName;
                date = date == null ? System.Reflection.Missing.Value : date;
                modifier = modifier == null ? System.Reflection.Missing.Value : modifier;
                filter = filter == null ? System.Reflection.Missing.Value : filter;

                if (m_worksheetFunctionType == null)
                {
                    m_worksheetFunctionType = ExcelApp.WorksheetFunction.GetType();
                }

                if (date is DateTime)
                {
                    date = ((DateTime)date).ToString("yyyy-MM-dd");
                }

                //All parameters are passed to Excel to ensure caching works correctly
                object[] arguments = buildParameterArray(methodName, date, fieldName, modifier, filter, identifiers);

                // Do this in a log level block to avoid creating large string values unnecessarily
                if (Logger != null && Logger.CanLogLevel(NSpring.Logging.Level.Debug))
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder("RTD: ");
                    bool first = true;
                    foreach (object item in arguments)
                    {
                        if (first)
                        {
                            builder.AppendFormat("{0}", item.ToString());
                            first = false;
                        }
                        else
                        {
                            builder.AppendFormat("|{0}", item.ToString());
                        }
                    }
                    Sollavo.TalvelixClientCommon.RtdLogging.LogMessage(Logger, NSpring.Logging.Level.Debug, builder.ToString());
                }

                try
                {
                    //Allow Excel to register the call parameters so we can cache
                    rtn = m_worksheetFunctionType.InvokeMember(RTD_VALUE, m_bindingFlags, null, ExcelApp.WorksheetFunction, arguments, m_cultureUS);
                }
                catch
                {
                    //RTD functions will throw a System.Runtime.InteropServices.COMException error.
                    //This is fine, it will call this function again, just once, and get the real value - we want to silently kill this.
                }

                int attemptCount = 0;
                int maxCaseValue = 4;
                int attemptId = 0;
                bool foundException = false;
                string lastException = string.Empty;
                while (rtn == null && attemptId < maxCaseValue)
                {
                    try
                    {
                        if (arguments[2] is string && arguments[4] is string)
                        {
                            switch (attemptId)
                            {
                                case 0:
                                    arguments[2] = ((string)arguments[2]).ToUpper();
                                    arguments[4] = ((string)arguments[4]).ToUpper();
                                    break;
                                case 1:
                                    arguments[2] = ((string)arguments[2]).ToLower();
                                    arguments[4] = ((string)arguments[4]).ToLower();
                                    break;
                                case 2:
                                    arguments[2] = ((string)arguments[2]).ToUpper();
                                    arguments[4] = ((string)arguments[4]).ToLower();
                                    break;
                                default:
                                    arguments[2] = ((string)arguments[2]).ToLower();
                                    arguments[4] = ((string)arguments[4]).ToUpper();
                                    break;
                            }
                        }

                        rtn = m_worksheetFunctionType.InvokeMember(RTD_VALUE, m_bindingFlags, null, ExcelApp.WorksheetFunction, arguments, m_cultureUS);
                    }
                    catch (Exception e)
                    {
                        foundException = true;
                        string exceptionString = e.ToString();

                        // Don't keep on logging the same exception over and over again, log it the first time we see it and log once on a success
                        if (!lastException.Equals(exceptionString, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (attemptCount > 0)
                            {
                                // Log the exception from the last attempt as this is different
                                Sollavo.TalvelixClientCommon.RtdLogging.LogMessage(Logger, NSpring.Logging.Level.Debug, "Attempt {0}: {1}", attemptCount - 1, lastException);
                            }
                            lastException = exceptionString;
                        }

                        // ignore exception
                        attemptCount++;
                    }

                    attemptId++;
                }

                if (foundException)
                {
                    Sollavo.TalvelixClientCommon.RtdLogging.LogMessage(Logger, rtn == null ? NSpring.Logging.Level.Exception : NSpring.Logging.Level.Debug, "Attempt {0}: {1}", attemptCount - 1, lastException);
                }

                return rtn;
            }

            private static object[] buildParameterArray(object methodName, object date, object fieldName,
                object modifier, object filter, System.Collections.Generic.Dictionary<string, string> identifiers)
            {
                System.Collections.Generic.List<object> arguments = new System.Collections.Generic.List<object>();

                arguments.Add(RTD_SERVER);
                arguments.Add(System.Reflection.Missing.Value);

                arguments.Add(methodName);
                arguments.Add(date);
                arguments.Add(fieldName);
                arguments.Add(modifier);
                arguments.Add(filter);

                if (identifiers != null)
                {
                    // add all other arbitrary strings which don't have standard bindings in the RTD definition
                    foreach (string key in identifiers.Keys)
                    {
                        string value = identifiers[key];
                        arguments.Add(key);
                        arguments.Add(value);
                    }
                }

                return arguments.ToArray();
            }
            /// <summary>
            /// Given an Excel invocation with field name, value, method name (optional), date (optional) and modifier (optional), construct
            /// the appropriate RTD invocation back to the data server. 
            /// </summary>
            private static RtdParameters getRtdParameters(string fieldName, string value, string methodName, object date, object modifier, object filter)
            {
                // Split our field name into its component pieces.
                // These will be of form nameSpace.dataDefinition.fieldName
                // eg DLI.GV1.TOTAL_SHORTING
                string[] fieldNameComponents = fieldName.Split('.');

                string fieldListName = string.Empty;
                string methodIdentifier = string.Empty;
                object returnDate = DateFromObject(date);
                object modifierParam = System.Reflection.Missing.Value;
                object filterParam = System.Reflection.Missing.Value;

                System.Collections.Generic.Dictionary<string, string> identifiers = new System.Collections.Generic.Dictionary<string, string>();

                Sollavo.TalvelixApiCommon.DataModel.ApiMethodDefinition methodDef = null;
                Sollavo.TalvelixApiCommon.DataModel.ApiDataDefinition dataDef = null;

                // If we specify a full namespace, look this up to get our method name
                if (fieldNameComponents.Length == 3)
                {
                    methodDef = Sollavo.TalvelixApiCommon.FieldConfig.getInstance(false).MethodDefinitions.findDataDefinitionSetByNamespace(fieldNameComponents[0]);
                }
                // otherwise, see if we can match to the method passed in by the caller
                else if (!string.IsNullOrEmpty(methodName))
                {
                    methodDef = Sollavo.TalvelixApiCommon.FieldConfig.getInstance(false).MethodDefinitions.findDataDefinitionSet(methodName);
                }

                // if we have a method, then we are valid to proceed
                if (methodDef != null)
                {
                    methodIdentifier = methodDef.MethodName;

                    // always the final part - if we don't get this then it's a big problem
                    // since either our namespace is wrong, or our entry point is wrong
                    if (fieldNameComponents.Length > 0)
                    {
                        fieldListName = fieldNameComponents[fieldNameComponents.Length - 1];
                    }

                    // dataDefinition name is always second to last - but only if we don't
                    // already have it from the namespace
                    if (fieldNameComponents.Length > 1)
                    {
                        dataDef = methodDef.findDataDefinitionByNamespace(fieldNameComponents[fieldNameComponents.Length - 2]);
                    }
                    // if we only have one value, and we don't already have a data definition,
                    // use the default data definition
                    else if (fieldNameComponents.Length == 1 && dataDef == null)
                    {
                        dataDef = methodDef.findDataDefinitionByNamespace(methodDef.DefaultDefinitionNamespace);
                    }

                    // if we have a data definition, then we can proceed
                    if (dataDef != null)
                    {
                        identifiers = getIdentifiers(dataDef, value);

                        if (modifier != null && modifier is string)
                            modifierParam = (string)modifier;

                        if (filter != null && filter is string)
                            filterParam = (string)filter;
                    }
                    // else if we couldnt find a useful ID value then return an error value back to the server to avoid a query attempt
                    // this speeds the dxlogin/dxlogout round-trip massively
                    else if (!identifiers.ContainsKey("WRAPPER_INVALID_ID_TYPE"))
                    {
                        // Return identifier type as invalid leading to an RTD which is easily identified
                        // and no data which consequently resolves to #N/A
                        identifiers.Add("WRAPPER_INVALID_ID_TYPE", "WRAPPER_INVALID_ID_TYPE");
                    }
                }

                return new RtdParameters(methodIdentifier, fieldListName, returnDate, modifierParam, filterParam, identifiers);
            }


            private static System.Collections.Generic.Dictionary<string, string> getIdentifiers(Sollavo.TalvelixApiCommon.DataModel.ApiDataDefinition dataDefinition, string identifierString)
            {
                // There must always be at least one pair and all should be of form identifierType="identifier value"
                System.Collections.Generic.Dictionary<string, string> identifiers = new System.Collections.Generic.Dictionary<string, string>();

                // set to true when we have reverted to the "default" search revert mode
                // which is where we only have a single value passed to the method,
                // but which is not always in a state to take advantage of the defaulting
                // that the API provides
                bool searchRevert = false;

                if (!string.IsNullOrEmpty(identifierString))
                {
                    // Split pairs of values by semicolon (;)
                    string[] identifierValues = identifierString.Split(';');

                    foreach (string identifierPair in identifierValues)
                    {
                        string identifierType = string.Empty;
                        string identifierValue = string.Empty;

                        // Split "name-value" into its component values
                        string[] identifierComponents = identifierPair.Split('=');

                        // if we dont have any equals, then make an educated guess as to what the identifier means
                        if (identifierComponents.Length < 2)
                        {
                            // if we only have 1 identifierValue or if we have multiple identifierValues
                            // and have INSTRUMENTTYPE as the datatype and any of the values is an
                            // actual identifier then pass a normal INSTRUMENTTYPE to enable defaulting
                            if (identifierValues.Length < 2 ||
                                (string.Compare(dataDefinition.DataType, "INSTRUMENT", true) == 0 &&
                                    identifierString.ToUpper().Contains("INSTRUMENTTYPE")))
                            {
                                identifierValue = identifierComponents[0];

                                var parentMethodDefinition = dataDefinition.Parent as Sollavo.TalvelixApiCommon.DataModel.ApiMethodDefinition;

                                if (parentMethodDefinition.MethodName.Equals("ACCOUNTPERFORMANCE", System.StringComparison.InvariantCultureIgnoreCase))
                                {
                                    identifierType = "ACCOUNT";
                                }
                                else
                                {
                                    switch (dataDefinition.DataType.ToUpper())
                                    {
                                        case "INSTRUMENT":
                                        case "EXCHANGE":
                                            identifierType = Sollavo.TalvelixApiCommon.Identifier.InferType(identifierValue);
                                            break;
                                        case "MARKET":
                                            identifierType = "MARKET";
                                            break;
                                        case "CURRENCY":
                                            identifierType = "CURRENCYISO";
                                            break;
                                        case "DISCLOSURE":
                                        case "BAN":
                                        case "TRANSACTION":
                                        case "CLIENTTRANSACTION":
                                        case "RANKEDINSTRUMENT":
                                            identifierType = "RANK";
                                            break;
                                    }
                                }
                            }
                            // else use the value directly
                            else
                            {
                                //1. Pass the single value
                                identifierValue = identifierString;
                                //2. Revert the search to disable overloading

                                searchRevert = true;


                                if (dataDefinition != null && dataDefinition.IdentifierTypes != null)
                                {
                                    foreach (Sollavo.TalvelixApiCommon.DataModel.ApiIdentifier identifierTypeDefinition in dataDefinition.IdentifierTypes.Values)
                                    {
                                        if (identifierTypeDefinition.SupportsRanking)
                                        {
                                            identifierType = identifierTypeDefinition.Name;
                                            break;
                                        }
                                    }
                                }
                                identifiers.Clear();

                                if (!string.IsNullOrEmpty(identifierType))
                                {
                                    identifiers.Add(identifierType, Sollavo.TalvelixApiCommon.Identifier.encode(identifierValue)); break;
                                }
                                else
                                {
                                    // Return identifier type as invalid leading to an RTD which is easily identified
                                    // and no data which consequently resolves to #N/A
                                    identifiers.Add("WRAPPER_INVALID_ID_TYPE", "WRAPPER_INVALID_ID_TYPE");

                                    return identifiers;
                                }
                            }
                        }
                        else
                        {
                            // process as before

                            identifierType = identifierComponents[0];
                            identifierValue = identifierPair.Substring(identifierType.Length + 1, identifierPair.Length - (identifierType.Length + 1));
                        }

                        if (!string.IsNullOrEmpty(identifierType) && !identifiers.ContainsKey(identifierType))
                        {
                            identifiers.Add(identifierType, Sollavo.TalvelixApiCommon.Identifier.encode(identifierValue));
                        }
                        else
                        {
                            // if it has been empty or we have already seen this identifier then return an invalid ID
                            identifiers.Clear();
                            identifiers.Add("WRAPPER_INVALID_ID_TYPE", "WRAPPER_INVALID_ID_TYPE");
                            return identifiers;
                        }
                    }
                }

                if (!searchRevert && dataDefinition.supportsIdentifierType("DATATYPE"))
                {
                    identifiers.Add("DATATYPE", dataDefinition.DataType);
                }

                return identifiers;
            }

            #endregion

            #region RTD Functions

            private static Excel._Application ExcelApp
            {
                get
                {
                    return (ADXXLLModule.CurrentInstance as XLLModule).ExcelApp;
                }
            }

            public static object dx(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, null, date, modifier, filter));
            }

            public static object dxIfError(object value, object valueIfError)
            {
                //Based on Excel IFNA Function
                try
                {
                    var isError = value is AddinExpress.MSO.ADXExcelError;

                    if (!isError)
                    {
                        string stringValue = value as string;
                        isError = !string.IsNullOrEmpty(stringValue) && stringValue.StartsWith("#DX: ");
                    }

                    //Return first value if the formula resolves
                    if (!isError)
                    {
                        return value;
                    }
                }
                catch (Exception ex)
                {
                    Sollavo.TalvelixClientCommon.RtdLogging.LogError(Logger, ex);
                }

                //If the formula fails, return the second value
                return valueIfError;
            }

            public static object dxIfNoData(object value, object valueIfNoData)
            {
                /* This differs from dxIfError as it only returns valueIfNoData if the value is #DX: NO DATA
                 * as a string value - #DX: NO DATA is a known value, where as a value starting with #DX:
                 * is an exception that may not have been raised by the dx functions 
                 */
                try
                {
                    string stringValue = value as string;
                    var isNoData = !string.IsNullOrEmpty(stringValue) && stringValue.Contains("#DX: NO DATA");

                    if (!isNoData)
                    {
                        return value;
                    }
                }
                catch (Exception ex)
                {
                    Sollavo.TalvelixClientCommon.RtdLogging.LogError(Logger, ex);
                }

                return valueIfNoData;
            }

            public static object dxIfMessage(object value, object valueIfMessage)
            {
                //Based on Excel IFNA Function
                try
                {
                    string stringValue = value as string;
                    var isError = !string.IsNullOrEmpty(stringValue) && stringValue.StartsWith("#DX: ");

                    //If the formula works, return the original value
                    if (!isError)
                    {
                        return value;
                    }
                }
                catch (Exception ex)
                {
                    Sollavo.TalvelixClientCommon.RtdLogging.LogError(Logger, ex);
                }

                //Return second value if the formula contains a DX Message
                return valueIfMessage;
            }

            public static object dxg(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, GROUP_DATA, date, modifier, filter));
            }

            // this functions provided for backwards compatibility where mistakenly "dxsf" was
            // encoded as an entry point.  this has now been updated to the correct "dxg"
            public static object dxsf(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return dxg(identifierValue, fieldName, date, modifier, filter);
            }

            public static object dxim(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, IM_DATA, date, modifier, filter));
            }

            public static object dxc(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, CLIENT_DATA, date, modifier, filter));
            }

            public static object dxcv(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, CLIENT_VARIANCE_DATA, date, modifier, filter));
            }

            public static object dxx(string currencyIso, object fieldName, object date)
            {
                string fieldNameString = "ExchangeRate";

                if (fieldName != null && !(fieldName is System.Reflection.Missing))
                {
                    fieldNameString = (string)fieldName;
                }

                return RTD(getRtdParameters(fieldNameString, currencyIso, RATES_DATA, date, null, null));
            }

            public static object dxp(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, PUBLIC_DATA, date, modifier, filter));
            }

            public static object dxd(string identifierValue, string fieldName, object date, object modifier, object filter, string source)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, source, date, modifier, filter));
            }

            public static object dxsi(string value)
            {
                return RTD(SYSINFO, value, null, null, null, null);
            }

            public static string dxlogin()
            {
                return (string)RTD(LOGIN, null, null, null, null, null);
            }

            public static string dxlogout()
            {
                return (string)RTD(LOGOUT, null, null, null, null, null);
            }

            public static string dxrefresh()
            {
                return (string)RTD(REFRESH, null, null, null, null, null);
            }

            public static object dxap(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, ACCOUNT_PERFORMANCE, date, modifier, filter));
            }

            public static object dxi(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, INTRADAY, date, modifier, filter));
            }

            public static object dxpn(string identifierValue, string fieldName, object date, object modifier, object filter)
            {
                return RTD(getRtdParameters(fieldName, identifierValue, PENDING, date, modifier, filter));
            }
            #endregion

            #region Logging

            internal static Sollavo.TalvelixClientCommon.RtdLogging Logger
            {
                get
                {
                    if (m_logging == null)
                        InitialiseLogging();
                    return m_logging;
                }
            }

            internal static void InitialiseLogging()
            {
                // Create new logging object, but catch any exceptions and simply continue
                try
                {
                    m_logging = new Sollavo.TalvelixClientCommon.RtdLogging(LOG_APP_NAME);

                    // Force the logging call so we can decide on whether to close the logging object.
                    // (Logging calls wont open the log object if we only enable console logging)
                    bool forceLogInitialisation = Logger.LoggingEnabled;
                }
                catch
                {
                }
            }

            internal static void FinaliseLogging()
            {
                // Just close the logging objects if necessary
                if (m_logging != null)
                    m_logging.Close();
            }

            #endregion
        }
        #endregion

        internal class RtdParameters
        {
            #region Fields

            private string m_methodType;
            private string m_fieldName;
            private object m_date;
            private object m_modifier;
            private object m_filter;
            private System.Collections.Generic.Dictionary<string, string> m_identifiers;

            #endregion

            #region Constructors

            internal RtdParameters(string methodType, string fieldName, object date, object modifier, object filter, System.Collections.Generic.Dictionary<string, string> identifiers)
            {
                m_methodType = methodType;
                m_fieldName = fieldName;
                m_date = date;
                m_modifier = modifier;
                m_filter = filter;
                m_identifiers = identifiers;
            }

            #endregion

            #region Properties

            public string FieldName
            {
                get { return m_fieldName; }
                set { m_fieldName = value; }
            }

            public string MethodType
            {
                get { return m_methodType; }
                set { m_methodType = value; }
            }

            public object Date
            {
                get { return m_date; }
                set { m_date = value; }
            }

            public object Modifier
            {
                get { return m_modifier; }
                set { m_modifier = value; }
            }

            public object Filter
            {
                get { return m_filter; }
                set { m_filter = value; }
            }

            public System.Collections.Generic.Dictionary<string, string> Identifiers
            {
                get { return m_identifiers; }
                set { m_identifiers = value; }
            }

            #endregion
        }
    }
}
