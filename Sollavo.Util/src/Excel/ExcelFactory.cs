/*
 * A singleton that hands out new SpreadsheetGear-backed IExcelInterface workbooks, either empty or
 * loaded from a template file.
 */
namespace Sollavo.Util.Excel
{
    public class ExcelFactory
    {
        private static ExcelFactory m_instance;
        private static readonly object m_locker = new object();

        public static ExcelFactory GetInstance()
        {
            if (m_instance == null)
            {
                lock (m_locker)
                {
                    // This is checked again inside the lock so that two threads racing past the
                    // first check create only one instance.
                    if (m_instance == null)
                    {
                        m_instance = new ExcelFactory();
                    }
                }
            }
            return m_instance;
        }

        public IExcelInterface CreateSpreadsheetFromTemplate(string templateFile)
        {
            // Throws ExcelException when the template file does not exist.
            return new SpreadsheetGear.ExcelGenerator(templateFile);
        }

        public IExcelInterface CreateNewSpreadsheet()
        {
            return new SpreadsheetGear.ExcelGenerator();
        }
    }
}
