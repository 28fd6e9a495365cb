// Stand-in for Excel's Application object (Microsoft.Office.Interop.Excel._Application): the
// workbooks and windows, the active sheet, formula evaluation, worksheet functions that XLLs
// register, RTD and the application events the add-in listens to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetCalculateEventHandler(object Sh);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);

    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    /// <summary>The coclass the host creates.</summary>
    public class Application : _Application { }

    public class _Application
    {
        /// <summary>Held while cells are written or recalculated, so RTD updates that arrive on
        /// another thread wait their turn.</summary>
        internal readonly object Sync = new object();
        internal readonly SynchronizationContext Context = SynchronizationContext.Current;
        internal readonly Dictionary<string, Func<object[], object>> Functions =
            new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);
        internal readonly RtdHost Rtd;
        private Window m_activeWindow;

        /// <summary>What RegisterXLL runs to open an XLL (its xlAutoOpen): set by the runtime
        /// that provides the XLL.</summary>
        public static Func<_Application, string, bool> XllLoader;

        public _Application()
        {
            Workbooks = new Workbooks(this);
            WorksheetFunction = new WorksheetFunction(this);
            Rtd = new RtdHost(this);
        }

        public _Application Application { get { return this; } }
        public Workbooks Workbooks { get; private set; }
        public WorksheetFunction WorksheetFunction { get; private set; }
        public LanguageSettings LanguageSettings { get; } = new LanguageSettings();
        public bool ScreenUpdating { get; set; } = true;
        public bool Visible { get; set; }
        /// <summary>Handle of the main window, set by the host.</summary>
        public int Hwnd { get; set; }
        public string Version { get { return "16.0"; } }

        public Window ActiveWindow
        {
            get { return m_activeWindow; }
            internal set { m_activeWindow = value; }
        }
        public Workbook ActiveWorkbook { get { return m_activeWindow == null ? null : m_activeWindow.Workbook; } }
        public object ActiveSheet { get { return m_activeWindow == null ? null : m_activeWindow.Workbook.ActiveSheet; } }

        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AppEvents_SheetChangeEventHandler SheetChange;
        public event AppEvents_SheetCalculateEventHandler SheetCalculate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;

        /// <summary>Stand-in for xlfRegister: a worksheet function an XLL adds.</summary>
        public void RegisterFunction(string name, Func<object[], object> function)
        {
            Functions[name] = function;
        }

        public bool RegisterXLL(string Filename)
        {
            return XllLoader != null && XllLoader(this, Filename);
        }

        /// <summary>Evaluates a formula (with or without its leading "=") against the active
        /// sheet, as if typed in no cell.</summary>
        public object Evaluate(object Name)
        {
            lock (Sync)
            {
                return FormulaEngine.Evaluate(this, ActiveSheet as Worksheet, null, Convert.ToString(Name).TrimStart('='));
            }
        }

        /// <summary>Selects the referenced cell; an invalid reference throws as Excel does.</summary>
        public void Goto(object Reference, object Scroll)
        {
            Range target = Reference as Range ?? ResolveReference(Convert.ToString(Reference));
            if (target == null)
            {
                throw new COMException("Reference isn't valid.");
            }
            target.Select();
        }

        /// <summary>Asks the user for a value; Type 8 asks for a cell reference and returns its
        /// Range. Cancel returns false, as Excel does.</summary>
        public object InputBox(string Prompt, object Title, object Default, object Left, object Top,
            object HelpFile, object HelpContextID, object Type)
        {
            bool wantsRange = Type is int && (int)Type == 8;
            Range active = m_activeWindow == null ? null : m_activeWindow.ActiveCell;
            string start = Default is string ? (string)Default
                : (wantsRange && active != null ? active.Address[false, false, XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing] : "");
            using (InputBoxForm form = new InputBoxForm(Prompt, Title as string ?? "Input", start))
            {
                while (form.ShowDialog() == DialogResult.OK)
                {
                    if (!wantsRange)
                    {
                        return form.Answer;
                    }
                    Range range = ResolveReference(form.Answer);
                    if (range != null)
                    {
                        return range;
                    }
                    MessageBox.Show("The reference that you typed isn't valid.", "Excel");
                }
            }
            return false;
        }

        /// <summary>Closes every workbook (each may cancel) and ends the RTD servers.</summary>
        public bool Quit()
        {
            foreach (Workbook wb in Workbooks.Items.ToList())
            {
                wb.Close(false, System.Type.Missing, System.Type.Missing);
                if (Workbooks.Items.Contains(wb))
                {
                    return false;
                }
            }
            Rtd.Terminate();
            return true;
        }

        /// <summary>A1, $A$1:B2, Sheet1!A1 or 'My Sheet'!A1 on the active workbook; null if
        /// it names no cells.</summary>
        internal Range ResolveReference(string text, Worksheet sheet = null)
        {
            try
            {
                return new FormulaEngine(this, sheet ?? ActiveSheet as Worksheet, null).Run((text ?? "").Trim().TrimStart('=')) as Range;
            }
            catch
            {
                return null;
            }
        }

        internal void OnSelectionChange(Worksheet sheet, Range target)
        {
            if (SheetSelectionChange != null) SheetSelectionChange(sheet, target);
        }

        internal void OnChange(Worksheet sheet, Range target)
        {
            if (SheetChange != null) SheetChange(sheet, target);
        }

        internal void OnCalculate(Worksheet sheet)
        {
            if (SheetCalculate != null) SheetCalculate(sheet);
        }

        internal bool OnBeforeClose(Workbook wb)
        {
            bool cancel = false;
            if (WorkbookBeforeClose != null) WorkbookBeforeClose(wb, ref cancel);
            return cancel;
        }
    }
}
