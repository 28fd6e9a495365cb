/*
 * Maps each numeric API error code to a fixed upper-case message. The public integer constants run
 * from 0 to 22 without gaps, and a private string constant sits beside each one.
 * getErrorMessageFromCode ties each code to its message through one switch. Any integer outside
 * that set resolves to the unknown-error message. Adding an error means adding a code constant, a
 * message constant and a matching case; without the case, the new code reports as unknown.
 */
namespace Sollavo.TalvelixApiCommon
{
    public class ApiErrors
    {
        /// <summary>
        /// Code 0 is a real error (invalid field), not "no error". An int left at its default value
        /// therefore reads as this error if it is passed to getErrorMessageFromCode.
        /// </summary>
        public const int ERROR_CODE_INVALID_FIELD = 0;
        public const int ERROR_CODE_INVALID_FILTER = 1;
        public const int ERROR_CODE_NO_DATA = 2;
        public const int ERROR_CODE_NO_PERMISSION = 3;
        public const int ERROR_CODE_NOT_FOUND = 4;
        public const int ERROR_CODE_INVALID_ID_TYPE = 5;
        public const int ERROR_CODE_INVALID_MODIFIER = 6;
        public const int ERROR_CODE_INVALID_DATE = 7;
        public const int ERROR_CODE_LATEST_DATA_ONLY = 8;
        public const int ERROR_CODE_INAPPLICABLE_FIELD = 9;
        public const int ERROR_CODE_INVALID_MODIFIER_INDEX = 10;
        public const int ERROR_CODE_INAPPLICABLE_METHOD = 11;
        public const int ERROR_CODE_DUPLICATE_FILTER = 12;
        public const int ERROR_CODE_INVALID_ORDER_TYPE = 13;
        public const int ERROR_CODE_INVALID_RANK = 14;
        public const int ERROR_CODE_AMBIGUOUS_IDENTIFIER = 15;
        public const int ERROR_CODE_INVALID_FILTER_VALUE = 16;
        public const int ERROR_CODE_DUPLICATE_ID_TYPE = 17;
        public const int ERROR_CODE_SINGLE_DATE_ONLY = 18;
        public const int ERROR_CODE_INAPPLICABLE_ID_VALUE = 19;
        public const int ERROR_CODE_NOT_AVAILABLE = 20;
        public const int ERROR_CODE_INVALID_GROUPBY = 21;
        public const int ERROR_CODE_UNSUPPORTED_MULTIPLE_RESULTS = 22;

        /// <summary>
        /// The messages are private, so callers reach them only through getErrorMessageFromCode.
        /// Each has the same suffix as its code constant, apart from a few spelled out more fully,
        /// such as INVALID_ID_TYPE giving "INVALID IDENTIFIER TYPE".
        /// </summary>
        private const string ERROR_MESSAGE_INVALID_FIELD = "INVALID FIELD";
        private const string ERROR_MESSAGE_INVALID_FILTER = "INVALID FILTER";
        private const string ERROR_MESSAGE_NO_DATA = "NO DATA";
        private const string ERROR_MESSAGE_NO_PERMISSION = "NO PERMISSION";
        private const string ERROR_MESSAGE_NOT_FOUND = "NOT FOUND";
        private const string ERROR_MESSAGE_INVALID_ID_TYPE = "INVALID IDENTIFIER TYPE";
        private const string ERROR_MESSAGE_INVALID_MODIFIER = "INVALID FIELD MODIFIER";
        private const string ERROR_MESSAGE_INVALID_DATE = "INVALID DATE";
        private const string ERROR_MESSAGE_LATEST_DATA_ONLY = "LATEST DATA ONLY";
        /// <summary>
        /// The unknown message has no matching code constant. Only the default branch of the switch
        /// uses it.
        /// </summary>
        private const string ERROR_MESSAGE_UNKNOWN = "UNKNOWN ERROR";
        private const string ERROR_MESSAGE_INAPPLICABLE_FIELD = "INAPPLICABLE FIELD";
        private const string ERROR_MESSAGE_INVALID_MODIFIER_INDEX = "INVALID FIELD MODIFIER INDEX";
        private const string ERROR_MESSAGE_INAPPLICABLE_METHOD = "INAPPLICABLE METHOD";
        private const string ERROR_MESSAGE_DUPLICATE_FILTER = "DUPLICATE FILTER";
        private const string ERROR_MESSAGE_INVALID_ORDER_TYPE = "INVALID ORDER TYPE";
        private const string ERROR_MESSAGE_INVALID_RANK = "INVALID RANK";
        private const string ERROR_MESSAGE_AMBIGUOUS_IDENTIFIER = "AMBIGUOUS IDENTIFIER VALUE";
        private const string ERROR_MESSAGE_INVALID_FILTER_VALUE = "INVALID FILTER VALUE";
        private const string ERROR_MESSAGE_DUPLICATE_ID_TYPE = "DUPLICATE IDENTIFIER TYPE";
        private const string ERROR_MESSAGE_SINGLE_DATE_ONLY = "SINGLE DATE ONLY";
        private const string ERROR_MESSAGE_INAPPLICABLE_ID_VALUE = "INAPPLICABLE ID VALUE";
        private const string ERROR_MESSAGE_NOT_AVAILABLE = "NOT AVAILABLE";
        private const string ERROR_MESSAGE_INVALID_GROUPBY = "INVALID GROUPBY";
        private const string ERROR_MESSAGE_UNSUPPORTED_MULTIPLE_RESULTS = "UNSUPPORTED MULTIPLE RESULTS";

        /// <summary>
        /// This public string constant's value equals its own name, and it does not take part in
        /// the code-to-message switch.
        /// </summary>
        public const string WRAPPER_INVALID_ID_TYPE = "WRAPPER_INVALID_ID_TYPE";


        /// <summary>
        /// Resolves the message by matching the code against each constant in a switch. For
        /// example, 12 returns "DUPLICATE FILTER", while -1 or 23 returns "UNKNOWN ERROR".
        /// </summary>
        public static string getErrorMessageFromCode(int errorCode)
        {
            // Every branch of the switch assigns a message, so this empty start value is never
            // returned.
            string lMessage = string.Empty;

            switch (errorCode)
            {
                // Each case uses a constant as its label, so renumbering a constant also moves
                // which message that number yields.
                case ERROR_CODE_INVALID_FIELD:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_FIELD;
                        break;
                    }

                case ERROR_CODE_INVALID_FILTER:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_FILTER;
                        break;
                    }
                case ERROR_CODE_NO_DATA:
                    {
                        lMessage = ERROR_MESSAGE_NO_DATA;
                        break;
                    }
                case ERROR_CODE_NO_PERMISSION:
                    {
                        lMessage = ERROR_MESSAGE_NO_PERMISSION;
                        break;
                    }
                case ERROR_CODE_NOT_FOUND:
                    {
                        lMessage = ERROR_MESSAGE_NOT_FOUND;
                        break;
                    }
                case ERROR_CODE_INVALID_ID_TYPE:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_ID_TYPE;
                        break;
                    }
                case ERROR_CODE_INVALID_MODIFIER:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_MODIFIER;
                        break;
                    }
                case ERROR_CODE_INVALID_DATE:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_DATE;
                        break;
                    }
                case ERROR_CODE_LATEST_DATA_ONLY:
                    {
                        lMessage = ERROR_MESSAGE_LATEST_DATA_ONLY;
                        break;
                    }
                case ERROR_CODE_INAPPLICABLE_FIELD:
                    {
                        lMessage = ERROR_MESSAGE_INAPPLICABLE_FIELD;
                        break;
                    }
                case ERROR_CODE_INVALID_MODIFIER_INDEX:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_MODIFIER_INDEX;
                        break;
                    }
                case ERROR_CODE_INAPPLICABLE_METHOD:
                    {
                        lMessage = ERROR_MESSAGE_INAPPLICABLE_METHOD;
                        break;
                    }
                case ERROR_CODE_DUPLICATE_FILTER:
                    {
                        lMessage = ERROR_MESSAGE_DUPLICATE_FILTER;
                        break;
                    }
                case ERROR_CODE_INVALID_ORDER_TYPE:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_ORDER_TYPE;
                        break;
                    }
                case ERROR_CODE_INVALID_RANK:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_RANK;
                        break;
                    }
                case ERROR_CODE_AMBIGUOUS_IDENTIFIER:
                    {
                        lMessage = ERROR_MESSAGE_AMBIGUOUS_IDENTIFIER;
                        break;
                    }
                case ERROR_CODE_INVALID_FILTER_VALUE:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_FILTER_VALUE;
                        break;
                    }
                case ERROR_CODE_DUPLICATE_ID_TYPE:
                    {
                        lMessage = ERROR_MESSAGE_DUPLICATE_ID_TYPE;
                        break;
                    }
                case ERROR_CODE_SINGLE_DATE_ONLY:
                    {
                        lMessage = ERROR_MESSAGE_SINGLE_DATE_ONLY;
                        break;
                    }
                case ERROR_CODE_INAPPLICABLE_ID_VALUE:
                    {
                        lMessage = ERROR_MESSAGE_INAPPLICABLE_ID_VALUE;
                        break;
                    }
                case ERROR_CODE_NOT_AVAILABLE:
                    {
                        lMessage = ERROR_MESSAGE_NOT_AVAILABLE;
                        break;
                    }
                case ERROR_CODE_INVALID_GROUPBY:
                    {
                        lMessage = ERROR_MESSAGE_INVALID_GROUPBY;
                        break;
                    }
                // Code 22 is the highest mapped value. Anything above it falls through to the
                // default branch.
                case ERROR_CODE_UNSUPPORTED_MULTIPLE_RESULTS:
                    {
                        lMessage = ERROR_MESSAGE_UNSUPPORTED_MULTIPLE_RESULTS;
                        break;
                    }
                // Negative numbers and any code without its own case land here. The method
                // therefore never throws and never returns an empty string.
                default:
                    {
                        lMessage = ERROR_MESSAGE_UNKNOWN;
                        break;
                    }
            }
            // The result is one of the constant strings declared above.
            return lMessage;
        }
    }
}
