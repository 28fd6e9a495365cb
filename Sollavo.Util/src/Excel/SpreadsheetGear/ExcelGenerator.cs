using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using Sollavo.Util.Excel;
using SG = SpreadsheetGear;



namespace Sollavo.Util.Excel.SpreadsheetGear
{
    /// <summary>
    /// Wraps a single SpreadsheetGear workbook. The integer row and column arguments are
    /// zero-based, while the letter-and-number overload of SetCellValue takes an A1 address with a
    /// one-based row.
    /// </summary>
    public class ExcelGenerator : IExcelInterface
    {
        private SG.IWorkbook m_workbook;

        internal ExcelGenerator(string templateFile)
        {
            // Checked up front so a missing template is reported as ExcelException with a clear
            // message.
            if (File.Exists(templateFile))
            {
                m_workbook = SG.Factory.GetWorkbook(templateFile);
            }
            else
            {
                throw new ExcelException("Could not find template file");
            }
        }

        internal ExcelGenerator()
        {
            m_workbook = SG.Factory.GetWorkbook();
        }
        
        public void Save(string filename)
        {
            // Excel8 is the legacy .xls format, so the file name should end in .xls and each sheet
            // is limited to 65,536 rows and 256 columns.
            m_workbook.SaveAs(filename, SG.FileFormat.Excel8);
        }

        public void CreateWorksheet(string worksheetName)
        {
            // The sheet is added first and renamed afterwards.
            SG.ISheet sheet = m_workbook.Worksheets.Add();
            sheet.Name = worksheetName;
        }

        /// <summary>
        /// Deletes a worksheet
        /// </summary>
        /// <param name="worksheetIndex"></param>
        public void DeleteWorksheet(int worksheetIndex)
        {
            if (m_workbook.Worksheets[worksheetIndex] != null)
                m_workbook.Worksheets[worksheetIndex].Delete();
            else
                throw new ExcelException("Invalid worksheet index");
        }

        /// <summary>
        /// Deletes a worksheet
        /// </summary>
        /// <param name="worksheetName"></param>
        public void DeleteWorksheet(string worksheetName)
        {
            if (m_workbook.Worksheets[worksheetName] != null)
                m_workbook.Worksheets[worksheetName].Delete();
            else
                throw new ExcelException("Invalid worksheet name");
        }

        public void CenterSpanHeader(string sheetName, int headRowIdx, int columnIdx, int length)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            // A length of 1 or less leaves the alignment unchanged.
            if (length > 1)
            {
                // CenterAcrossSelection centres the header text over the cells without merging
                // them, so each cell stays individually addressable.
                worksheet.Range[headRowIdx, columnIdx, headRowIdx, (columnIdx + length)].HorizontalAlignment = SG.HAlign.CenterAcrossSelection;
            }
        }

        public void SetColumnWidth(string sheetName, int columnIdx, int headRowIdx, double width)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            // Width applies to the whole column. headRowIdx only picks a cell inside it.
            worksheet.Range[headRowIdx, columnIdx].ColumnWidth = width;
        }

        /// <summary>
        /// Given a column and row represented by column and rowOffset, 
        /// sets the font colour of that cell.
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="columnOffset"></param>
        /// <param name="rowOffset"></param>
        /// <param name="colour"></param>
        public void SetCellFontColour(string sheetName, int columnOffset, int rowOffset, Color colour)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            //set the font colour to colour
            worksheet.Range[rowOffset, columnOffset].Font.Color = (SG.Drawing.Color)colour;
        }

        /// <summary>
        /// Given a column and row represented by column and rowOffset, 
        /// sets the font weight of that cell iff the value is bold
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="columnOffset"></param>
        /// <param name="rowOffset"></param>
        /// <param name="bold"></param>
        public void SetCellFontWeight(string sheetName, int columnOffset, int rowOffset, bool bold)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            worksheet.Range[rowOffset, columnOffset].Font.Bold = bold;
        }



        /// <summary>
        /// Given a column and row represented by column and rowOffset, 
        /// sets the cell's value to value
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="column"></param>
        /// <param name="row"></param>
        /// <param name="value"></param>
        public void SetCellValue(string sheetName, string column, int row, object value)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            // Builds an A1 address from the column letters and the row number, for example "C" and
            // 5 give "C5".
            worksheet.Cells[column + row.ToString()].Value = value;
        }

        /// <summary>
        /// Given a column and row represented by column and rowOffset, 
        /// sets the cell's value to value
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="columnOffset"></param>
        /// <param name="rowOffset"></param>
        /// <param name="value"></param>
        public void SetCellValue(string sheetName, int columnOffset, int rowOffset, object value)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            // The indexer takes the row first, the reverse of this method's parameter order.
            worksheet.Cells[ rowOffset, columnOffset].Value = value;
        }

        /// <summary>
        /// Given a namedRange (a named value in the excel doco) , 
        /// sets the cell's value to value
        /// </summary>
        /// <param name="namedRange"></param>
        /// <param name="value"></param>
        public void SetCellValue(string namedRange, object value)
        {
            SG.IRange range = null;

            if (m_workbook.Names[namedRange] != null)
                range = m_workbook.Names[namedRange].RefersToRange;
            else
                throw new ExcelException("Invalid range name : " + namedRange);

            range.Value = value;
        }

        /// <summary>
        /// Given a List of values and sets the row values accordingly 
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="row"></param>
        /// <param name="values"></param>
        public void SetRowValues(string sheetName, int row, List<string> values)
        {
            // Column 0 is the first column, A.
            int startColumn = 0;
            SetRowValues(sheetName, row, values, startColumn);
        }

        /// <summary>
        /// Given a List of values and sets the row values accordingly 
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="row"></param>
        /// <param name="values"></param>
        /// <param name="startColumn"></param>
        public void SetRowValues(string sheetName, int row, List<string> values, int startColumn)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            int column = startColumn ;
            // Writes one value per column, left to right. An empty list writes nothing.
            foreach (string val in values)
            {
                worksheet.Range[row, column].Value = val;
                column++;
            }
        }

        public void SetColumnValues(string sheetName, int column, List<string> values, int startRow, bool insert)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            
            // Inserts one cell per value at startRow in this column only, pushing existing cells
            // down so the new values do not overwrite them. Other columns do not move.
            if (insert)
            {
                foreach (string val in values)
                {
                    worksheet.Range[startRow, column].Insert(SG.InsertShiftDirection.Down);
                }
            }

            int row = startRow;

            foreach (string val in values)
            {
                worksheet.Range[row, column].Value = val;
                row++;
            }
        }
        
        public void SetCellValues(Dictionary<string, object> namedRangeValues)
        {
            // Stops at the first unknown name. Entries already written stay written.
            foreach (KeyValuePair<string, object> entry in namedRangeValues)
            {
                if (m_workbook.Names[entry.Key] != null)
                    m_workbook.Names[entry.Key].RefersToRange.Value = entry.Value;
                else
                    throw new ExcelException("Invalid range name");
            }
        }

        public void FreezeHeader(string sheetName, int rowOffset = 1)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            // SplitRows is set before FreezePanes so the freeze lands on that split. The default
            // of 1 keeps the header row visible while scrolling.
            worksheet.WindowInfo.SplitRows = rowOffset;
            worksheet.WindowInfo.FreezePanes = true;

        }

        public void SetFormat(string sheetName, string range, string formatString)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            // The range is an A1-style address such as "B2:B10".
            worksheet.Range[range].NumberFormat = formatString;
        }

        /// <summary>
        /// Sets the Excel Format string (e.g. $#,###,##.00) for a column,
        /// from the first row down to rowOffset
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="columnOffset"></param>
        /// <param name="rowOffset"></param>
        /// <param name="formatString"></param>
        public void SetFormat(string sheetName, int columnOffset, int rowOffset, string formatString)
        {
            SG.IWorksheet worksheet = GetWorksheet(sheetName);

            // Covers rows 0 through rowOffset inclusive, so a rowOffset of 10 formats the first 11
            // rows of the column.
            worksheet.Range[0, columnOffset, rowOffset, columnOffset].NumberFormat = formatString;
        }

        public void AutoSizeColumns(string sheetName, int startColumn, int numberOfColumns, int rows)
        {
            SG.IWorksheet worksheet = GetWorksheet(sheetName);

            // Widths are fitted to content found in rows 0 through rows only.
            worksheet.Range[0, startColumn, rows, (startColumn + numberOfColumns)].Columns.AutoFit();
        }

        public void removeRows(string namedRange)
        {
            SG.IRange range = null;

            if (m_workbook.Names[namedRange] != null)
                range = m_workbook.Names[namedRange].RefersToRange;
            else
                throw new ExcelException("Invalid range name : " + namedRange);

            // Deletes every whole row the named range touches, and rows below shift up.
            range.EntireRow.Delete();
        }

        public int MaxRows
        {
            get
            {
                // Returns -1 when the first worksheet cannot be read. The count is the row
                // capacity of that sheet's grid, not the number of rows in use.
                int count = -1;
                try
                {
                    count = m_workbook.Worksheets[0].Range.RowCount;
                }
                catch (Exception) { }

                return count;
            }
        }

        /// <summary>
        /// Throws ExcelException for an unknown name instead of returning null, so callers never
        /// receive a null worksheet.
        /// </summary>
        private SG.IWorksheet GetWorksheet(string sheetName)
        {
            SG.IWorksheet worksheet = null;
            if (m_workbook.Worksheets[sheetName] != null)
                worksheet = m_workbook.Worksheets[sheetName];
            else
                throw new ExcelException("Invalid worksheet name");

            return worksheet;
        }
    }
}
