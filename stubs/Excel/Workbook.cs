// Stand-in for Excel's Workbooks, Workbook, Windows, Window, Sheets and Worksheet objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks : IEnumerable
    {
        private readonly _Application m_app;
        internal readonly List<Workbook> Items = new List<Workbook>();
        private int m_created;

        internal Workbooks(_Application app) { m_app = app; }

        public int Count { get { return Items.Count; } }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }

        /// <summary>A new workbook BookN with one sheet, which becomes the active one.</summary>
        public Workbook Add(object Template)
        {
            // Template is ignored, so the new workbook always starts with one sheet, where Excel
            // would base it on the given template file or sheet type.
            return Add("Book" + (++m_created));
        }

        /// <summary>Opens a workbook by name: one already open is activated, any other comes up
        /// as a new workbook named after the file (the stand-in reads no workbook files).</summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format,
            object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin,
            object Delimiter, object Editable, object Notify, object Converter, object AddToMru)
        {
            string name = Path.GetFileName(new Uri(Filename, UriKind.RelativeOrAbsolute).IsAbsoluteUri
                ? new Uri(Filename).LocalPath : Filename);
            Workbook open = Items.Find(wb => string.Equals(wb.Name, name, StringComparison.OrdinalIgnoreCase));
            if (open != null)
            {
                open.Windows[1].Activate();
                return open;
            }
            return Add(name);
        }

        private Workbook Add(string name)
        {
            Workbook wb = new Workbook(m_app, name);
            Items.Add(wb);
            wb.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            wb.Windows[1].Activate();
            return wb;
        }
    }

    public class Workbook
    {
        internal readonly _Application App;

        internal Workbook(_Application app, string name)
        {
            App = app;
            Name = name;
            Worksheets = new Sheets(this);
            Windows = new Windows(new Window(this));
        }

        public string Name { get; private set; }
        public string Title { get; set; }
        public bool Saved { get; set; } = true;
        public Sheets Worksheets { get; private set; }
        public Windows Windows { get; private set; }
        public object ActiveSheet { get; internal set; }

        /// <summary>Raises WorkbookBeforeClose; unless a handler cancels, the workbook goes,
        /// with the RTD topics its cells held.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // SaveChanges and Filename are ignored and nothing is saved, where Excel saves to
            // Filename when SaveChanges is true and prompts for an unsaved workbook when it is
            // omitted.
            lock (App.Sync)
            {
                if (App.OnBeforeClose(this))
                {
                    return;
                }
                App.Workbooks.Items.Remove(this);
                App.Rtd.Release(Worksheets.Items.SelectMany(s => s.CellMap.Values).ToList());
                if (App.ActiveWindow == Windows[1])
                {
                    App.ActiveWindow = App.Workbooks.Items.Select(wb => wb.Windows[1]).LastOrDefault(w => w.Visible);
                }
            }
        }
    }

    public class Windows
    {
        private readonly Window m_window;
        internal Windows(Window window) { m_window = window; }
        /// <summary>
        /// Each workbook has one window here, reached only by the index 1, where Excel allows more
        /// windows per workbook and also accepts a window's caption as the index.
        /// </summary>
        public int Count { get { return 1; } }
        public Window this[object Index]
        {
            get
            {
                if (!Equals(Index, 1)) throw new COMException("Invalid index.");
                return m_window;
            }
        }
    }

    public class Window
    {
        private bool m_visible = true;
        internal readonly Workbook Workbook;

        internal Window(Workbook wb) { Workbook = wb; }

        public Range ActiveCell
        {
            get
            {
                Worksheet sheet = Workbook.ActiveSheet as Worksheet;
                return sheet == null ? null : sheet[sheet.Selection.R1, sheet.Selection.C1];
            }
        }

        /// <summary>Hiding the active window activates the last visible one; showing a window
        /// activates it.</summary>
        public bool Visible
        {
            get { return m_visible; }
            set
            {
                m_visible = value;
                if (value)
                {
                    Activate();
                }
                else if (Workbook.App.ActiveWindow == this)
                {
                    Workbook.App.ActiveWindow = Workbook.App.Workbooks.Items
                        .Select(wb => wb.Windows[1]).LastOrDefault(w => w.m_visible);
                }
            }
        }

        public void Activate()
        {
            if (m_visible) Workbook.App.ActiveWindow = this;
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook m_book;
        internal readonly List<Worksheet> Items = new List<Worksheet>();

        internal Sheets(Workbook book) { m_book = book; }

        public int Count { get { return Items.Count; } }

        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }

        /// <summary>By name (any case) or 1-based position; an unknown one throws.</summary>
        public object this[object Index]
        {
            get
            {
                Worksheet sheet = Index is string
                    ? Items.Find(s => string.Equals(s.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
                    : Items.ElementAtOrDefault(Convert.ToInt32(Index) - 1);
                if (sheet == null) throw new COMException("Invalid index.");
                return sheet;
            }
        }

        /// <summary>A new sheet SheetN, which becomes the workbook's active sheet.</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            // Before, After, Count and Type are ignored, so one new sheet always goes last, where
            // Excel inserts it before the active sheet by default.
            int n = Items.Count + 1;
            while (Items.Exists(s => s.Name.Equals("Sheet" + n, StringComparison.OrdinalIgnoreCase))) n++;
            Worksheet sheet = new Worksheet(m_book, "Sheet" + n);
            Items.Add(sheet);
            m_book.ActiveSheet = sheet;
            return sheet;
        }
    }

    public class Worksheet
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;
        internal readonly Workbook Book;
        internal readonly Dictionary<long, Cell> CellMap = new Dictionary<long, Cell>();
        internal Range Selection;
        private string m_name;

        internal Worksheet(Workbook book, string name)
        {
            Book = book;
            m_name = name;
            Selection = this[1, 1];
        }

        /// <summary>Renaming to a name another sheet of the workbook has throws.</summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                // Only clashes with other sheets are checked here, where Excel also rejects blank
                // names, names over 31 characters and characters such as colon, slash, question
                // mark, asterisk and brackets.
                if (Book.Worksheets.Items.Exists(s => s != this && s.Name.Equals(value, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new COMException("That name is already taken. Try a different one.");
                }
                m_name = value;
            }
        }

        public Range Cells { get { return new Range(this, 1, 1, MaxRows, MaxColumns); } }

        /// <summary>Range[cell1, cell2]: the block two cells (or addresses) span.</summary>
        public RangeIndexer Range { get { return new RangeIndexer(this); } }

        internal Range this[int row, int col] { get { return new Range(this, row, col, row, col); } }

        internal Cell GetCell(int row, int col)
        {
            Cell cell;
            long key = (long)row * (MaxColumns + 1) + col;
            if (!CellMap.TryGetValue(key, out cell))
            {
                CellMap[key] = cell = new Cell(this, row, col);
            }
            return cell;
        }

        public struct RangeIndexer
        {
            private readonly Worksheet m_sheet;
            internal RangeIndexer(Worksheet sheet) { m_sheet = sheet; }

            public Range this[object Cell1, object Cell2]
            {
                get
                {
                    Range a = Cell1 as Range ?? m_sheet.Book.App.ResolveReference(Convert.ToString(Cell1), m_sheet);
                    Range b = Cell2 == null || Cell2 == Type.Missing ? a
                        : Cell2 as Range ?? m_sheet.Book.App.ResolveReference(Convert.ToString(Cell2), m_sheet);
                    if (a == null || b == null) throw new COMException("Method 'Range' of object '_Worksheet' failed");
                    return new Range(m_sheet, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1),
                        Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
                }
            }
        }
    }
}
