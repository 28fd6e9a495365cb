/*
 * Builds an .xls workbook through SpreadsheetGear and returns an HTML-style log of when each step
 * ran. Export opens a template from the given folder, finds or adds each named worksheet, fills it
 * with generated numbers, saves the workbook under the new name and closes it.
 */
using System;
using System.Linq;
using System.Text;

using NSpring.Logging;

using SpreadsheetGear;


namespace Sollavo.Util.Export
{
    public class ExcelExporter
    {
        private int testRows = 10000;
        private int testColumnns = 50;

        public ExcelExporter()
        {

        }

        public string Export(string workbookName, string location, string[] worksheetNames, DateTime startTime)
        {
            StringBuilder report = new StringBuilder();
            report.Append("Starting SSGear: " + DateTime.Now.ToString() + "</br>");

            report.Append("Creating workbook: " + DateTime.Now.ToString() + "</br>");
            // The template has to exist in location, or Open throws before any sheet is touched.
            IWorkbook wb = Factory.GetWorkbookSet().Workbooks.Open(location + "\\Testtemplate.xls");

            foreach (string worksheetName in worksheetNames)
            {
                report.Append("Creating worksheet " + worksheetName + ": " + DateTime.Now.ToString() + "</br>");
                // A name the template lacks yields null, so a sheet is added and given that name.
                IWorksheet sheet = wb.Worksheets[worksheetName];
                if (sheet == null)
                {
                    sheet = wb.Worksheets.Add();
                    sheet.Name = worksheetName;  
                }
                
                for (int i = 0; i < testRows; i++)
                {
                    for (int j = 0; j < testColumnns; j++)
                    {
                        // Indexes are zero-based and each cell gets row times column, e.g. row 3,
                        // column 4 holds 12.
                        sheet.Cells[i, j].Value = j * i;
                    }
                }
            }
            
            report.Append("Saving workbook: " + DateTime.Now.ToString() + "</br>");
            wb.SaveAs(location + "\\" + workbookName + ".xls", SpreadsheetGear.FileFormat.Excel8);
            
            report.Append("Finished SSGear : " + DateTime.Now.ToString() + "</br>");
            // Elapsed time is measured from the caller's startTime, not from the start of this
            // method.
            report.Append("Elapsed time: " + DateTime.Now.Subtract(startTime).ToString() + "</br>");
            
            wb.Close();

            return report.ToString();
        }
    }

}
