/*
 * Drives the spreadsheet interface from ExcelFactory and reads each saved file back with ClosedXML
 * to check what landed in which cell. One test writes a table with a number format and a frozen
 * header, and one inserts column values over existing ones. A third fills a named range in a
 * template and expects ExcelException for an unknown name or a missing template file. The last
 * runs ExcelExporter over a template in the folder. Every file goes into a folder that belongs to
 * one test instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Sollavo.Util.Excel;
using Sollavo.Util.Export;
using Xunit;

namespace SollavoTalvelix.Tests.UtilStubs
{
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder. Dispose
        /// deletes that folder with everything in it.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "util005-excel-" + Guid.NewGuid().ToString("N"));

        public ExcelTests() { Directory.CreateDirectory(m_dir); }
        public void Dispose() { Directory.Delete(m_dir, true); }

        [Fact]
        public void GeneratorWritesTableThatReadsBack()
        {
            IExcelInterface excel = ExcelFactory.GetInstance().CreateNewSpreadsheet();
            excel.CreateWorksheet("Prices");
            excel.SetRowValues("Prices", 0, new List<string> { "Code", "Price" });
            // Numeric indices here are zero-based, with the column first: row 0 reads back as A1,
            // and (0, 1) as A2.
            excel.SetCellValue("Prices", 0, 1, "ABC");
            excel.SetCellValue("Prices", 1, 1, 12.5);
            // The lettered overload takes a one-based row, so "B" with row 3 reads back as B3, not
            // B4.
            excel.SetCellValue("Prices", "B", 3, 7);
            excel.SetFormat("Prices", 1, 2, "0.00");
            excel.FreezeHeader("Prices");
            string file = Path.Combine(m_dir, "prices.xls");
            excel.Save(file);

            using (var book = new XLWorkbook(File.OpenRead(file)))
            {
                var sheet = book.Worksheet("Prices");
                Assert.Equal("Code", sheet.Cell("A1").GetString());
                Assert.Equal("ABC", sheet.Cell("A2").GetString());
                Assert.Equal(12.5, sheet.Cell("B2").GetDouble());
                Assert.Equal(7, sheet.Cell("B3").GetDouble());
                Assert.Equal("0.00", sheet.Cell("B2").Style.NumberFormat.Format);
                // A split row of 1 means the first row stays frozen above the rest.
                Assert.Equal(1, sheet.SheetView.SplitRow);
            }
        }

        [Fact]
        public void ColumnValuesInsertedPushExistingCellsDown()
        {
            IExcelInterface excel = ExcelFactory.GetInstance().CreateNewSpreadsheet();
            excel.SetRowValues("Sheet1", 0, new List<string> { "old", "side" });
            // With insert set, the two new values push "old" from A1 down to A3. B1 keeps "side",
            // so only this column shifts.
            excel.SetColumnValues("Sheet1", 0, new List<string> { "new1", "new2" }, 0, true);
            string file = Path.Combine(m_dir, "insert.xls");
            excel.Save(file);

            using (var book = new XLWorkbook(File.OpenRead(file)))
            {
                var sheet = book.Worksheet("Sheet1");
                Assert.Equal(new[] { "new1", "new2", "old" }, new[] { "A1", "A2", "A3" }.Select(a => sheet.Cell(a).GetString()));
                Assert.Equal("side", sheet.Cell("B1").GetString());
            }
        }

        [Fact]
        public void TemplateNamedRangesAreFilledAndUnknownNamesRefused()
        {
            string template = Path.Combine(m_dir, "template.xls");
            using (var book = new XLWorkbook())
            {
                var sheet = book.Worksheets.Add("Report");
                // The defined name "Title" points at B2, and the filled file is expected to hold
                // "Monthly" there.
                book.DefinedNames.Add("Title", sheet.Range("B2"));
                using (var stream = File.Create(template))
                    book.SaveAs(stream);
            }

            IExcelInterface excel = ExcelFactory.GetInstance().CreateSpreadsheetFromTemplate(template);
            excel.SetCellValue("Title", "Monthly");
            Assert.Throws<ExcelException>(() => excel.SetCellValue("NoSuchName", "x"));
            // A missing template already fails when the spreadsheet is created, not later when it
            // is saved.
            Assert.Throws<ExcelException>(() => ExcelFactory.GetInstance().CreateSpreadsheetFromTemplate(Path.Combine(m_dir, "missing.xls")));
            string file = Path.Combine(m_dir, "filled.xls");
            excel.Save(file);

            using (var book = new XLWorkbook(File.OpenRead(file)))
                Assert.Equal("Monthly", book.Worksheet("Report").Cell("B2").GetString());
        }

        [Fact]
        public void ExporterFillsTemplateSheetsAndSaves()
        {
            // The exporter is expected to find "Testtemplate.xls" in the folder and to write
            // "export.xls" next to it.
            using (var book = new XLWorkbook())
            {
                book.Worksheets.Add("Existing");
                using (var stream = File.Create(Path.Combine(m_dir, "Testtemplate.xls")))
                    book.SaveAs(stream);
            }

            // The exporter joins its paths with backslashes: MONO_IOMAP=all maps them.
            string report = new ExcelExporter().Export("export", m_dir, new[] { "Existing" }, DateTime.Now);

            Assert.Contains("Finished SSGear", report);
            using (var book = new XLWorkbook(File.OpenRead(Path.Combine(m_dir, "export.xls"))))
            {
                var sheet = book.Worksheet("Existing");
                Assert.Equal(12, sheet.Cell(4, 5).GetDouble());
                // The far cell at row 10000, column 50 checks that the writes reach well past the
                // top-left corner of the sheet.
                Assert.Equal(9999 * 49, sheet.Cell(10000, 50).GetDouble());
            }
        }
    }
}
