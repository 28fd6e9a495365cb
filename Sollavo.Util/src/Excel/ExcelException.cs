/*
 * Exception raised by the spreadsheet wrapper, such as for a missing template or an unknown sheet
 * name.
 */
using System;

namespace Sollavo.Util.Excel
{
    public class ExcelException : Exception 
    {
        public ExcelException(string message)
            : base(message)
        {}

        public ExcelException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
