using System;
using System.Globalization;
using Sollavo.TalvelixApiCommon;

namespace Sollavo.TalvelixRtdServer
{
    /// <summary>
    /// Reads the date string of a topic: empty means the latest data (QueryDate.DATE_LATEST),
    /// otherwise a date such as "2024-03-04"; a string that is no date gives DATE_ERROR.
    /// </summary>
    public static class DataConversionHelper
    {
        public static readonly DateTime DATE_ERROR = DateTime.MaxValue;

        public static DateTime getDateFromString(string date)
        {
            if (String.IsNullOrEmpty(date))
            {
                return QueryDate.DATE_LATEST;
            }
            DateTime result;
            return DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result.Date : DATE_ERROR;
        }
    }
}
