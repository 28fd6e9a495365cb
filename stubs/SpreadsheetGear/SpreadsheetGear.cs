// Stand-in for SpreadsheetGear (Factory, IWorkbook, IWorksheet, IRange, ...): only the members
// that Sollavo.Util's ExcelGenerator and ExcelExporter call, written from those callers. Workbooks
// are really read and written by ClosedXML, always in the Open XML (.xlsx) format, whatever
// FileFormat or file name is given. Row and column numbers are zero-based, as the callers use them.
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace SpreadsheetGear
{
    public enum FileFormat { Excel8 }

    public enum HAlign { CenterAcrossSelection }

    public enum InsertShiftDirection { Down }

    public static class Factory
    {
        /// <summary>A new workbook holds one sheet, "Sheet1".</summary>
        public static IWorkbook GetWorkbook()
        {
            var book = new XLWorkbook();
            book.Worksheets.Add("Sheet1");
            return new Workbook(book);
        }

        public static IWorkbook GetWorkbook(string fileName)
        {
            // Read through a stream so that a name ending in .xls is accepted; ClosedXML keeps
            // the stream to save from, so it is a copy in memory that stays open.
            return new Workbook(new XLWorkbook(new MemoryStream(File.ReadAllBytes(fileName))));
        }

        public static IWorkbookSet GetWorkbookSet()
        {
            return new WorkbookSet();
        }
    }

    public interface IWorkbookSet { IWorkbooks Workbooks { get; } }

    public interface IWorkbooks { IWorkbook Open(string fileName); }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        INames Names { get; }
        void SaveAs(string fileName, FileFormat fileFormat);
        void Close();
    }

    public interface IWorksheets
    {
        IWorksheet Add();
        /// <summary>Null when there is no sheet at that index or of that name.</summary>
        IWorksheet this[int index] { get; }
        IWorksheet this[string name] { get; }
    }

    public interface ISheet { string Name { get; set; } }

    public interface IWorksheet : ISheet
    {
        /// <summary>All cells of the sheet.</summary>
        IRange Range { get; }
        IRange Cells { get; }
        IWorksheetWindowInfo WindowInfo { get; }
        void Delete();
    }

    public interface IWorksheetWindowInfo
    {
        int SplitRows { set; }
        /// <summary>Freezes the rows above SplitRows.</summary>
        bool FreezePanes { set; }
    }

    public interface INames { IName this[string name] { get; } }

    public interface IName { IRange RefersToRange { get; } }

    public interface IRange
    {
        /// <summary>Cells relative to this range's top left cell; the address form is absolute.</summary>
        IRange this[int row, int column] { get; }
        IRange this[int row1, int column1, int row2, int column2] { get; }
        IRange this[string address] { get; }
        /// <summary>Fills every cell of the range.</summary>
        object Value { set; }
        HAlign HorizontalAlignment { set; }
        double ColumnWidth { set; }
        IFont Font { get; }
        string NumberFormat { set; }
        IRange Columns { get; }
        IRange EntireRow { get; }
        int RowCount { get; }
        void Insert(InsertShiftDirection direction);
        void AutoFit();
        void Delete();
    }

    public interface IFont
    {
        Drawing.Color Color { set; }
        bool Bold { set; }
    }

    class WorkbookSet : IWorkbookSet, IWorkbooks
    {
        public IWorkbooks Workbooks { get { return this; } }
        public IWorkbook Open(string fileName) { return Factory.GetWorkbook(fileName); }
    }

    class Workbook : IWorkbook, IWorksheets, INames
    {
        readonly XLWorkbook m_book;

        public Workbook(XLWorkbook book) { m_book = book; }

        public IWorksheets Worksheets { get { return this; } }
        public INames Names { get { return this; } }

        public void SaveAs(string fileName, FileFormat fileFormat)
        {
            using (var stream = File.Create(fileName))
                m_book.SaveAs(stream);
        }

        public void Close() { m_book.Dispose(); }

        public IWorksheet Add()
        {
            int n = m_book.Worksheets.Count + 1;
            while (m_book.Worksheets.Contains("Sheet" + n)) n++;
            return new Worksheet(m_book.Worksheets.Add("Sheet" + n));
        }

        public IWorksheet this[int index]
        {
            get { return index >= 0 && index < m_book.Worksheets.Count ? new Worksheet(m_book.Worksheet(index + 1)) : null; }
        }

        public IWorksheet this[string name]
        {
            get { IXLWorksheet sheet; return m_book.Worksheets.TryGetWorksheet(name, out sheet) ? new Worksheet(sheet) : null; }
        }

        IName INames.this[string name]
        {
            get
            {
                var defined = m_book.DefinedNames.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
                return defined == null ? null : new Name(defined);
            }
        }
    }

    class Name : IName
    {
        readonly IXLDefinedName m_name;
        public Name(IXLDefinedName name) { m_name = name; }
        public IRange RefersToRange { get { return Range.Of(m_name.Ranges.First()); } }
    }

    class Worksheet : IWorksheet, IWorksheetWindowInfo
    {
        readonly IXLWorksheet m_sheet;

        public Worksheet(IXLWorksheet sheet) { m_sheet = sheet; }

        public string Name { get { return m_sheet.Name; } set { m_sheet.Name = value; } }
        public IRange Range { get { return new Range(m_sheet, 0, 0, XLHelper.MaxRowNumber - 1, XLHelper.MaxColumnNumber - 1); } }
        public IRange Cells { get { return Range; } }
        public IWorksheetWindowInfo WindowInfo { get { return this; } }
        public void Delete() { m_sheet.Delete(); }

        public int SplitRows { get; set; }

        public bool FreezePanes
        {
            set { m_sheet.SheetView.FreezeRows(value ? SplitRows : 0); }
        }
    }

    class Range : IRange, IFont
    {
        readonly IXLWorksheet m_sheet;
        readonly int m_row1, m_column1, m_row2, m_column2;

        public Range(IXLWorksheet sheet, int row1, int column1, int row2, int column2)
        {
            m_sheet = sheet;
            m_row1 = row1; m_column1 = column1; m_row2 = row2; m_column2 = column2;
        }

        public static Range Of(IXLRange range)
        {
            var address = range.RangeAddress;
            return new Range(range.Worksheet, address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1,
                address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
        }

        IXLRange Cells
        {
            get { return m_sheet.Range(m_row1 + 1, m_column1 + 1, m_row2 + 1, m_column2 + 1); }
        }

        public IRange this[int row, int column]
        {
            get { return this[row, column, row, column]; }
        }

        public IRange this[int row1, int column1, int row2, int column2]
        {
            get { return new Range(m_sheet, m_row1 + row1, m_column1 + column1, m_row1 + row2, m_column1 + column2); }
        }

        public IRange this[string address]
        {
            get { return Of(m_sheet.Range(address)); }
        }

        public object Value
        {
            set { Cells.Value = XLCellValue.FromObject(value); }
        }

        public HAlign HorizontalAlignment
        {
            set { Cells.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.CenterContinuous; }
        }

        public double ColumnWidth
        {
            set { m_sheet.Columns(m_column1 + 1, m_column2 + 1).Width = value; }
        }

        public IFont Font { get { return this; } }

        Drawing.Color IFont.Color
        {
            set { Cells.Style.Font.FontColor = XLColor.FromArgb(value.ToArgb()); }
        }

        bool IFont.Bold
        {
            set { Cells.Style.Font.Bold = value; }
        }

        public string NumberFormat
        {
            set { Cells.Style.NumberFormat.Format = value; }
        }

        public IRange Columns { get { return this; } }

        public IRange EntireRow
        {
            get { return new Range(m_sheet, m_row1, 0, m_row2, XLHelper.MaxColumnNumber - 1); }
        }

        public int RowCount { get { return m_row2 - m_row1 + 1; } }

        /// <summary>Shifts the cells of this range's columns down by its height; other columns stay.</summary>
        public void Insert(InsertShiftDirection direction)
        {
            Cells.InsertRowsAbove(RowCount);
        }

        /// <summary>Fits the widths of this range's columns to the content of its rows.</summary>
        public void AutoFit()
        {
            m_sheet.Columns(m_column1 + 1, m_column2 + 1).AdjustToContents(m_row1 + 1, m_row2 + 1);
        }

        /// <summary>Deletes this range's whole rows; the rows below move up.</summary>
        public void Delete()
        {
            m_sheet.Rows(m_row1 + 1, m_row2 + 1).Delete();
        }
    }
}

namespace SpreadsheetGear.Drawing
{
    /// <summary>An ARGB colour, made from a System.Drawing colour by an explicit cast.</summary>
    public struct Color
    {
        readonly int m_argb;

        Color(int argb) { m_argb = argb; }

        public int ToArgb() { return m_argb; }

        public static explicit operator Color(System.Drawing.Color colour)
        {
            return new Color(colour.ToArgb());
        }
    }
}
