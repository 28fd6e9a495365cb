// Stand-in for Excel's main window: the active sheet's cells with a formula bar; it loads a COM
// add-in module, raises its lifecycle, passes on the user's cell selections and edits, and
// closes the workbooks (raising their events) and the add-in when it closes.
using System;
using System.Windows.Forms;
using AddinExpress.MSO;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostWindow : Form
    {
        /// <summary>
        /// Only A1:Z200 of the active sheet is shown and editable here, unlike Excel's full sheet.
        /// </summary>
        private const int ROWS = 200, COLUMNS = 26;
        private readonly DataGridView m_grid = new DataGridView();
        private readonly TextBox m_formulaBar = new TextBox { Dock = DockStyle.Top };
        private bool m_syncing;

        public HostWindow()
        {
            // Mono's WebBrowser control shows pages through the engine stand-in beside the host.
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            Text = "Excel";
            Width = 1260;
            Height = 980;
            App = new Excel.Application();
            App.Workbooks.Add(Type.Missing);

            m_grid.Dock = DockStyle.Fill;
            m_grid.VirtualMode = true;
            m_grid.AllowUserToAddRows = m_grid.AllowUserToDeleteRows = false;
            m_grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            m_grid.MultiSelect = false;
            m_grid.RowHeadersWidth = 56;
            for (int c = 0; c < COLUMNS; c++)
            {
                m_grid.Columns.Add(((char)('A' + c)).ToString(), ((char)('A' + c)).ToString());
                m_grid.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            m_grid.RowCount = ROWS;
            for (int r = 0; r < ROWS; r++) m_grid.Rows[r].HeaderCell.Value = (r + 1).ToString();
            m_grid.CellValueNeeded += (s, e) =>
            {
                Excel.Range cell = Cell(e.RowIndex, e.ColumnIndex);
                e.Value = cell == null ? "" : cell.Text;
            };
            m_grid.CellValuePushed += (s, e) =>
            {
                Excel.Range cell = Cell(e.RowIndex, e.ColumnIndex);
                if (cell != null) cell.Formula = Convert.ToString(e.Value);
            };
            m_grid.CurrentCellChanged += (s, e) => SelectFromGrid();
            m_formulaBar.KeyDown += (s, e) =>
            {
                Excel.Range cell = m_grid.CurrentCell == null ? null : Cell(m_grid.CurrentCell.RowIndex, m_grid.CurrentCell.ColumnIndex);
                if (e.KeyCode == Keys.Enter && cell != null)
                {
                    cell.Formula = m_formulaBar.Text;
                    e.SuppressKeyPress = true;
                }
            };

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("New Workbook", null, (s, e) => App.Workbooks.Add(Type.Missing));
            file.DropDownItems.Add("Close Workbook", null, (s, e) =>
            {
                // Closes without the save prompt Excel shows for an unsaved workbook.
                if (App.ActiveWorkbook != null) App.ActiveWorkbook.Close(false, Type.Missing, Type.Missing);
                Repaint();
            });
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            menu.Items.Add(file);

            Controls.Add(m_grid);
            Controls.Add(m_formulaBar);
            Controls.Add(menu);
            MainMenuStrip = menu;

            App.SheetChange += (sh, target) => Repaint();
            App.SheetCalculate += sh => Repaint();
            App.SheetSelectionChange += (sh, target) => OnUI(() => SelectInGrid(target));
        }

        public Excel.Application App { get; private set; }
        public ADXAddinModule Addin { get; private set; }

        /// <summary>Excel's part of loading a COM add-in: connect it, then startup complete.</summary>
        public void Start(ADXAddinModule addin)
        {
            Addin = addin;
            App.Hwnd = Handle.ToInt32();
            App.Visible = true;
            addin.OnConnection(App);
            Controls.SetChildIndex(MainMenuStrip, Controls.Count - 1);
            addin.OnStartupComplete();
            Repaint();
        }

        /// <summary>Closing Excel closes every workbook (any may cancel), the RTD servers, then
        /// the add-in.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel) return;
            if (!App.Quit())
            {
                e.Cancel = true;
                return;
            }
            // Excel raises OnBeginShutdown before OnDisconnection; this host goes straight to
            // OnDisconnection.
            if (Addin != null) Addin.OnDisconnection();
            Addin = null;
        }

        private Excel.Range Cell(int row, int col)
        {
            Excel.Worksheet sheet = App.ActiveSheet as Excel.Worksheet;
            return sheet == null || row < 0 || col < 0 ? null : sheet.Cells[row + 1, col + 1];
        }

        private void SelectFromGrid()
        {
            if (m_syncing || m_grid.CurrentCell == null) return;
            Excel.Range cell = Cell(m_grid.CurrentCell.RowIndex, m_grid.CurrentCell.ColumnIndex);
            if (cell != null) cell.Select();
        }

        private void SelectInGrid(Excel.Range target)
        {
            m_syncing = true;
            try
            {
                if (target.Row <= ROWS && target.Column <= COLUMNS && target.Worksheet == App.ActiveSheet)
                {
                    m_grid.CurrentCell = m_grid[target.Column - 1, target.Row - 1];
                }
                m_formulaBar.Text = Convert.ToString(target.Formula);
            }
            finally
            {
                m_syncing = false;
            }
        }

        private void Repaint()
        {
            OnUI(() =>
            {
                m_grid.Invalidate();
                Excel.Range cell = m_grid.CurrentCell == null ? null : Cell(m_grid.CurrentCell.RowIndex, m_grid.CurrentCell.ColumnIndex);
                if (cell != null && !m_formulaBar.Focused) m_formulaBar.Text = Convert.ToString(cell.Formula);
            });
        }

        private void OnUI(Action action)
        {
            if (!IsHandleCreated) return;
            if (InvokeRequired) BeginInvoke(action);
            else action();
        }
    }
}
