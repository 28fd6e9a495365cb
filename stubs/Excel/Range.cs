// Stand-in for Excel's Range object: a block of cells on one sheet with their formulas,
// values, display text and number format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Range : IEnumerable
    {
        internal readonly Worksheet Sheet;
        internal readonly int R1, C1, R2, C2;
        private readonly int m_countBy;   // 0 cells, 1 rows, 2 columns

        internal Range(Worksheet sheet, int r1, int c1, int r2, int c2, int countBy = 0)
        {
            if (r1 < 1 || c1 < 1 || r2 > Worksheet.MaxRows || c2 > Worksheet.MaxColumns)
            {
                throw new COMException("Exception from HRESULT: 0x800A03EC");
            }
            Sheet = sheet;
            R1 = r1; C1 = c1; R2 = r2; C2 = c2;
            m_countBy = countBy;
        }

        public Worksheet Worksheet { get { return Sheet; } }
        public int Row { get { return R1; } }
        public int Column { get { return C1; } }
        public Range Rows { get { return new Range(Sheet, R1, C1, R2, C2, 1); } }
        public Range Columns { get { return new Range(Sheet, R1, C1, R2, C2, 2); } }
        public Range Cells { get { return new Range(Sheet, R1, C1, R2, C2); } }

        public int Count
        {
            get
            {
                int rows = R2 - R1 + 1, cols = C2 - C1 + 1;
                return m_countBy == 1 ? rows : m_countBy == 2 ? cols : rows * cols;
            }
        }

        /// <summary>The cell at a 1-based row and column counted from this range's corner.</summary>
        public Range this[object RowIndex, object ColumnIndex]
        {
            get
            {
                // A column given as a letter fails in Convert.ToInt32 here, though Excel accepts
                // one.
                int row = R1 + Convert.ToInt32(RowIndex) - 1, col = C1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Sheet, row, col, row, col);
            }
        }

        /// <summary>
        /// Enumerates single cells even for a range taken from Rows or Columns, where Excel
        /// enumerates whole rows or columns.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            for (int r = R1; r <= R2; r++)
                for (int c = C1; c <= C2; c++)
                    yield return new Range(Sheet, r, c, r, c);
        }

        /// <summary>The formula, or a constant as typed; setting it enters text as if typed.</summary>
        public object Formula
        {
            // Formula and Value2 read only the top-left cell, where Excel returns a 2-D array for
            // a block of several cells.
            get { return First.FormulaText; }
            set { Write(value); }
        }

        /// <summary>The value; a string that starts with "=" is entered as a formula, a 2-D
        /// array fills the block.</summary>
        public object Value2
        {
            get { return First.Value; }
            set { Write(value); }
        }

        /// <summary>
        /// Text and NumberFormat likewise read only the top-left cell, where Excel gives null when
        /// the cells differ.
        /// </summary>
        public object Text { get { return First.Display(); } }

        public object NumberFormat
        {
            get { return First.NumberFormat; }
            set
            {
                foreach (Cell cell in EachCell()) cell.NumberFormat = Convert.ToString(value);
                Sheet.Book.App.OnChange(Sheet, this);
            }
        }

        /// <summary>Address[rowAbsolute, columnAbsolute, style, external, relativeTo].</summary>
        public AddressIndexer Address { get { return new AddressIndexer(this); } }

        /// <summary>Selects the range on the active sheet; a sheet that isn't active can't
        /// select, as in Excel.</summary>
        public void Select()
        {
            _Application app = Sheet.Book.App;
            if (app.ActiveWindow == null || app.ActiveWindow.Workbook != Sheet.Book || Sheet.Book.ActiveSheet != Sheet)
            {
                throw new COMException("Select method of Range class failed");
            }
            Sheet.Selection = this;
            app.OnSelectionChange(Sheet, this);
        }

        public void ClearContents()
        {
            Write(null);
        }

        private Cell First { get { return Sheet.GetCell(R1, C1); } }

        private IEnumerable<Cell> EachCell()
        {
            for (int r = R1; r <= R2; r++)
                for (int c = C1; c <= C2; c++)
                    yield return Sheet.GetCell(r, c);
        }

        private void Write(object value)
        {
            _Application app = Sheet.Book.App;
            HashSet<Worksheet> calculated = new HashSet<Worksheet>();
            lock (app.Sync)
            {
                Array block = value as Array;
                foreach (Cell cell in EachCell())
                {
                    object item = block != null && block.Rank == 2
                        ? block.GetValue(block.GetLowerBound(0) + cell.Row - R1, block.GetLowerBound(1) + cell.Column - C1)
                        : value;
                    cell.Enter(item, calculated);
                }
                Sheet.Book.Saved = false;
            }
            app.OnChange(Sheet, this);
            foreach (Worksheet sheet in calculated) app.OnCalculate(sheet);
        }

        public struct AddressIndexer
        {
            private readonly Range m_range;
            internal AddressIndexer(Range range) { m_range = range; }

            public string this[object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo]
            {
                get
                {
                    // ReferenceStyle and RelativeTo are ignored, so the text is always in A1
                    // style, where Excel gives R1C1 text for xlR1C1.
                    bool rowAbs = !(RowAbsolute is bool) || (bool)RowAbsolute;
                    bool colAbs = !(ColumnAbsolute is bool) || (bool)ColumnAbsolute;
                    Range r = m_range;
                    string text = Cell.A1(r.R1, r.C1, rowAbs, colAbs);
                    if (r.R2 != r.R1 || r.C2 != r.C1) text += ":" + Cell.A1(r.R2, r.C2, rowAbs, colAbs);
                    if (External is bool && (bool)External)
                    {
                        string sheet = "[" + r.Sheet.Book.Name + "]" + r.Sheet.Name;
                        text = (sheet.IndexOf(' ') >= 0 ? "'" + sheet + "'" : sheet) + "!" + text;
                    }
                    return text;
                }
            }
        }
    }
}
