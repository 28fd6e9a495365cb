/*
 * Declares what a spreadsheet back end must offer. This covers creating and deleting worksheets,
 * and writing cells, rows and columns by sheet and position or by named range. It also covers
 * formats, column widths, font colour and weight, frozen headers, and saving to a file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


namespace Sollavo.Util.Excel
{
    /// <summary>
    /// interface to excel spreadsheet components like spreadsheetgear and epplus.
    /// these components all use different apis so the interface class encapsulates this for the site
    /// </summary>
    public interface IExcelInterface
    {
        void AutoSizeColumns(String sheetName, Int32 startColumn, Int32 numberOfColumns, Int32 rows);
        void Save(String filename);
        void CreateWorksheet(string worksheetName);
        void DeleteWorksheet(int worksheetIndex);
        void DeleteWorksheet(string worksheetName);
        /// <summary>
        /// SetCellValue has three ways to address a cell: sheet with a string column and a row, a
        /// named range, or sheet with column and row offsets.
        /// </summary>
        void SetCellValue(String sheetName, String column, Int32 row, Object value);
        void SetCellValue(String namedRange, Object value);
        void SetCellValue(String sheetName, Int32 columnOffset, Int32 rowOffset, Object value);
        void SetRowValues(String sheetName, Int32 row, List<String> values);
        void SetRowValues(String sheetName, Int32 row, List<String> values, Int32 startColumn);
        /// <summary>
        /// The insert flag is passed through to the implementation, which decides how to apply it.
        /// </summary>
        void SetColumnValues(String sheetName, Int32 column, List<String> values, Int32 startRow, Boolean insert);
        void SetCellValues(Dictionary<String, Object> namedRangeValues);
        void SetFormat(String sheetName, String range, String formatString);
        void SetFormat(String sheetName, Int32 columnOffset, Int32 rowCount, String formatString);        
        void removeRows(String namedRange);
        Int32 MaxRows { get; }

        void CenterSpanHeader(String sheetName, int headRowIdx, int columnIdx, int length);
        void SetColumnWidth(String sheetName, int columnIdx, int headRowIdx, double width);
        void SetCellFontColour(string sheetName, int columnOffset, int rowOffset, Color colour);
        /// <summary>
        /// A caller that omits rowOffset through this interface type gets the interface's default
        /// of 1, because C# takes optional defaults from the call's static type.
        /// </summary>
        void FreezeHeader(string sheetName, Int32 rowOffset = 1);
        void SetCellFontWeight(string sheetName, Int32 columnOffset, Int32 rowOffset, bool bold);
    }
}
