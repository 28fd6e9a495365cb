/*
 * Static helpers through which the add-in drives Excel: writing generated formulas and values from
 * the active cell, keeping a hidden workbook with named hidden sheets, evaluating the dx worksheet
 * functions for login, logout, refresh and system data, and checking field permissions against
 * shared login data. Most Excel calls are bracketed by ApplySafeUICulture and
 * RestoreOriginalUICulture, a counted pair that restores the thread culture only when the
 * outermost caller finishes. WriteFormulaToCell writes an optional field name, then one of a
 * date-range, modifier-range, ranked block or single formula, stepping by rows or columns per
 * HorizontalOutput. Errors go to a lazily created logger or to RaiseError.
 */
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using NSpring.Logging;
using Microsoft.Office.Core;
using Sollavo;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixComAddin.Forms;
using Sollavo.Util.BaseTypes;
using Sollavo.Util.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Sollavo.TalvelixComAddin
{
    /// <summary>
    /// Holds only static state, so the culture counter, the shared login data and the logger are
    /// process-wide and seen by every caller.
    /// </summary>
    public static class AddinHelper
    {
        /// <summary>
        /// Application name passed to RtdLogging when InitialiseLogging creates the logger.
        /// </summary>
        private const String LOG_APP_NAME = "Navigator";
        /// <summary>
        /// Number of attempts Evaluate makes before giving up and returning null.
        /// </summary>
        private const int MAX_RETRIES = 5;
        /// <summary>
        /// Row and column, in that order, of the summary sheet cell that holds the keep-alive
        /// formula; {1, 1} is cell A1.
        /// </summary>
        private static readonly int[] KEEPALIVE_CELL = new int[] { 1, 1 };
        /// <summary>
        /// Names of the worksheets that GetHiddenSheet finds or creates inside the hidden workbook.
        /// </summary>
        private const String SEARCH_SHEET = "TALVELIX_Search";
        private const String SUMMARY_SHEET = "TALVELIX_Summary";
        /// <summary>
        /// Workbook Title that marks the hidden workbook; IsHiddenWorkbook compares it exactly,
        /// case included.
        /// </summary>
        private const String HIDDEN_BOOK = "TALVELIX_HiddenBook";
        /// <summary>
        /// Prefixes read by GetRankFromFormula (any case) and GetRankTypeFromFormula (exact case);
        /// RankType= does not contain Rank=, so the rank search never stops on a rank type.
        /// </summary>
        private const String RANK_PREFIX = "Rank=";
        private const String RANK_TYPE_PREFIX = "RankType=";

        public const String REFERENCE_CHAR = "=";
        public const String METHOD_SL_GROUP = "GroupData";
        public const String METHOD_IM_GROUP = "IMData";
        public const String METHOD_CLIENT = "ClientData";
        public const String METHOD_CLIENT_VARIANCE = "ClientVarianceData";
        public const String METHOD_EXCHANGE_RATES = "Rates";
        public const String METHOD_PUBLIC = "PublicData";
        public const String METHOD_ACOUNT_PERFORMANCE = "AccountPerformance";
        public const String METHOD_INTRADAY = "Intraday";
        public const String METHOD_PENDING = "Pending";
        public const String TOOLTIP_CELL_REFERENCE = "Use this button to capture a cell reference";

        public static Color REFERENCE_COLOUR = Color.Blue;
        public static Brush REFERENCE_BRUSH = Brushes.Blue;

        /// <summary>
        /// Login state read by the permission and client properties; null until Login, Logout or
        /// the SharedData setter assigns it.
        /// </summary>
        private static SharedData m_sharedData;
        /// <summary>
        /// Culture built from Excel's UI language on the first ApplySafeUICulture call and reused
        /// by every later call.
        /// </summary>
        private static CultureInfo m_uiCulture;
        /// <summary>
        /// Captured from the thread that first touches this class; it is put back when the culture
        /// nesting count returns to zero and picks the localised external names.
        /// </summary>
        private static CultureInfo m_originalCulture = Thread.CurrentThread.CurrentCulture;
        /// <summary>
        /// Nesting depth of ApplySafeUICulture calls not yet matched by RestoreOriginalUICulture.
        /// </summary>
        private static int m_cultureCount = 0;
        private static object m_cultureLock = new object();
        /// <summary>
        /// Created on first use of Logger; stays null if InitialiseLogging fails.
        /// </summary>
        private static RtdLogging m_logging;

        /// <summary>
        /// Raised with null sender and arguments around the range input box in
        /// GetCellRangeFromUser; the closed event fires from a finally block, so it follows the
        /// opened event even when the input box throws.
        /// </summary>
        public static event EventHandler RangeBoxOpened;
        public static event EventHandler RangeBoxClosed;

        public static _Application ExcelApp { get { return (ADXAddinModule.CurrentInstance as AddinModule).ExcelApp; } }

        public static AddinModule AddinModule { get { return ADXAddinModule.CurrentInstance as AddinModule; } }


        #region event handling`

        /// <summary>
        /// True only for a workbook whose Title equals HIDDEN_BOOK exactly; a null workbook or an
        /// empty title gives false.
        /// </summary>
        public static bool IsHiddenWorkbook(Workbook wb)
        {
            return (wb != null && !String.IsNullOrEmpty(wb.Title) && wb.Title.Equals(HIDDEN_BOOK));
        }

        /// <summary>
        /// Finds the hidden workbook among the open workbooks and creates it when none matches, so
        /// reading this property can add a workbook as a side effect.
        /// </summary>
        public static Workbook HiddenWorkbook
        {
            get
            {
                Workbook ret = null;

                //first, find an existing one
                foreach (Workbook wb in ExcelApp.Workbooks)
                {
                    if (IsHiddenWorkbook(wb))
                    {
                        ret = wb;
                        break;
                    }
                }

                //if none exists -
                if (ret == null)
                {
                    // The culture switch wraps only the creation path; the search loop above runs
                    // under whatever culture the thread already has.
                    ApplySafeUICulture();

                    try
                    {
                        // Screen updating is off while the workbook is added, and the inner
                        // finally turns it back on even when creation fails.
                        ScreenUpdating = false;

                        try
                        {
                            ret = ExcelApp.Workbooks.Add(String.Empty);
                            // The Title set here is what IsHiddenWorkbook matches later, so the
                            // next read finds this workbook instead of adding another.
                            ret.Title = HIDDEN_BOOK;
                            // The new workbook's first window is visible only when
                            // ShowHiddenSheets is set in the add-in configuration.
                            ret.Windows[1].Visible = AddinConfig.Instance.ShowHiddenSheets;
                        }
                        catch (Exception e)
                        {
                            // If Add itself throws, ret stays null and callers such as
                            // GetHiddenSheet and WriteToHiddenCell skip their work.
                            RaiseError(e);
                        }
                        finally
                        {
                            ScreenUpdating = true;
                        }
                    }
                    finally
                    {
                        RestoreOriginalUICulture();
                    }
                }

                return ret;
            }
        }

        public static string AppPath
        {
            get
            {
                // The local path of the CodeBase file URI (stripping "file:///" left a relative
                // path where the path starts with "/").
                var fileInfo = new FileInfo(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                // Returns the directory that contains the executing assembly, not the assembly
                // file.
                return fileInfo.Directory.FullName;
                
            }
        }

        /// <summary>
        /// Try and find the existing sheet.  Failing that, create a new one.
        /// </summary>
        public static Worksheet SummarySheet
        {
            // Looks the sheet up in the hidden workbook and creates it there when missing; gives
            // null when the hidden workbook can't be obtained.
            get
            {
                return GetHiddenSheet(SUMMARY_SHEET);
            }
        }

        public static Worksheet SearchSheet
        {
            // Same find-or-create path as SummarySheet, for the search sheet.
            get
            {
                return GetHiddenSheet(SEARCH_SHEET);
            }
        }

        public static SharedData SharedData
        {
            get { return m_sharedData; }
            set { m_sharedData = value; }
        }

        public static string ClientType
        {
            get
            {
                // Empty string rather than null while there is no shared data.
                String ret = String.Empty;

                if (SharedData != null) ret = SharedData.ClientType;

                return ret;
            }
        }

        public static Boolean IsInternalUser
        {
            get
            {
                Boolean ret = false;
                // Internal-user status counts only while logged in, so data left from a logged-out
                // session gives false.
                if ((SharedData != null) && SharedData.IsLoggedIn)
                {
                    ret = SharedData.IsInternalUser;
                }
                return ret;
            }
        }

        public static Boolean IsEmulated
        {
            get
            {
                Boolean ret = false;
                // Same logged-in guard as IsInternalUser.
                if ((SharedData != null) && SharedData.IsLoggedIn)
                {
                    ret = SharedData.IsEmulated;
                }
                return ret;
            }
        }
        public static Boolean IsLoggedIn { get { return (SharedData != null && SharedData.IsLoggedIn); } }

        public static Boolean IsConnected { get { return (SharedData != null && SharedData.IsConnected); } }
        public static Boolean IsApiPermissionsOnly { get { return ((SharedData != null) && SharedData.IsApiPermissionsOnly); } }
        /// <summary>
        /// True when Excel's active sheet is a worksheet; a chart sheet makes the cast yield null,
        /// and a call that throws is logged; both give false.
        /// </summary>
        public static Boolean ActiveSheetAvailable
        {            
            get
            {
                ApplySafeUICulture();

                Object actWin = null;
                Worksheet activeSheet = null;
                try
                {
                    actWin = ExcelApp.ActiveWindow;
                    activeSheet = ExcelApp.ActiveSheet as Worksheet;
                    if (activeSheet != null)
                    {
                        return true;
                    }
                }
                catch (Exception e)
                {
                    LogError(e);
                }
                finally
                {
                    RestoreOriginalUICulture();

                    // This finally also runs after the return inside try, so the COM references
                    // are released on every path.
                    if (activeSheet != null)
                        Marshal.ReleaseComObject(activeSheet);
                    if (actWin != null)
                        Marshal.ReleaseComObject(actWin);
                }

                return false;
            }
        }
        /// <summary>
        /// Name of the active worksheet, or null when the active sheet is not a worksheet or the
        /// call fails.
        /// </summary>
        public static String ActiveSheetName
        {
            get
            {
                ApplySafeUICulture();

                Object actWin = null;
                Worksheet activeSheet = null;
                try
                {
                    actWin = ExcelApp.ActiveWindow;
                    activeSheet = ExcelApp.ActiveSheet as Worksheet;
                    if (activeSheet != null)
                    {
                         return activeSheet.Name;
                    }
                }
                catch (Exception e)
                {
                    LogError(e);
                }
                finally
                {
                    RestoreOriginalUICulture();

                    if (activeSheet != null)
                        Marshal.ReleaseComObject(activeSheet);
                    if (actWin != null)
                        Marshal.ReleaseComObject(actWin);
                }

                return null;
            }
        }

        /// <summary>
        /// Switches the current thread's culture to Excel's UI language, so calls into the Excel
        /// object model run under the locale Excel itself uses. Each call must be matched by
        /// exactly one RestoreOriginalUICulture, normally in a finally block; the shared counter
        /// lets helpers that call one another nest the pair without restoring too early.
        /// </summary>
        public static void ApplySafeUICulture()
        {
            lock (m_cultureLock)
            {
                // Set here only when null; the static initialiser normally captured it already.
                if (m_originalCulture == null)
                {
                    m_originalCulture = Thread.CurrentThread.CurrentCulture;
                }
                if (m_uiCulture == null)
                {
                    // LanguageID gives the UI language as a locale identifier, which the
                    // CultureInfo constructor accepts directly; this Excel call happens once,
                    // before the first switch.
                    m_uiCulture = new CultureInfo(ExcelApp.LanguageSettings.LanguageID[MsoAppLanguageID.msoLanguageIDUI]);
                    LogMessage(NSpring.Logging.Level.Info, "UI Culture set to: {0}", m_uiCulture.EnglishName);
                    LogMessage(NSpring.Logging.Level.Info, "Original Culture detected as: {0}", m_originalCulture.EnglishName);
                }
                Thread.CurrentThread.CurrentCulture = m_uiCulture;
                m_cultureCount++;
            }
        }

        /// <summary>
        /// Decrements the nesting count and puts the original culture back only when it reaches
        /// zero. Example: GetHiddenSheet applies (count 1), CreateHiddenSheet applies (2) and
        /// restores (1), then GetHiddenSheet restores (0) and the original culture returns.
        /// </summary>
        public static void RestoreOriginalUICulture()
        {
            lock (m_cultureLock)
            {
                m_cultureCount--;
                if (m_cultureCount == 0)
                {
                    Thread.CurrentThread.CurrentCulture = m_originalCulture;
                }
            }
        }

        /// <summary>
        /// Returns the A1-style address with $ marks only where asked: for cell B3, false and false
        /// give B3, true and true give $B$3. A null range gives an empty string, which callers
        /// embed as it is.
        /// </summary>
        public static String GetRangeAddress(Range range, Boolean rowAbsolute, Boolean colAbsolute)
        {
            ApplySafeUICulture();
            try
            {
                if (range == null)
                {
                    return String.Empty;
                }
                return range.Address[rowAbsolute, colAbsolute, XlReferenceStyle.xlA1, Type.Missing, Type.Missing];
            }
            finally
            {
                RestoreOriginalUICulture();
            }
        }

        /// <summary>
        /// Opens the named workbook with every optional Open argument left to Excel's default.
        /// </summary>
        public static void OpenWorkbook(String fileName)
        {
            ApplySafeUICulture();
            try
            {
                ExcelApp.Workbooks.Open(fileName,
                                        Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                RestoreOriginalUICulture();
            }
        }

        /// <summary>
        /// Selects the cell and reports success; any exception from Select becomes false instead of
        /// propagating.
        /// </summary>
        public static Boolean SelectCell(Range cell)
        {
            ApplySafeUICulture();
            try
            {
                cell.Select();
            }
            catch
            {
                return false;
            }
            finally
            {
                RestoreOriginalUICulture();
            }
            return true;
        }

        /// <summary>
        /// Resolves the cell by 1-based row and column before selecting it; a lookup that throws,
        /// such as row 0, gives false.
        /// </summary>
        public static Boolean SelectCell(Worksheet activeSheet, int row, int col)
        {
            try
            {
                SelectCell(activeSheet.Cells[row, col] as Range);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Write a value to a cell.
        /// </summary>
        public static CellWriteResult WriteToCell(Range cell, Object value)
        {
            return WriteToCell(cell, value, false);
        }

        /// <summary>
        /// Write a value to a cell.
        /// </summary>
        public static CellWriteResult WriteToCell(Range cell, Object value, Boolean formatAsDate)
        {
            ApplySafeUICulture();
            try
            {
                // Formula returns a constant cell's value as text too, so any non-empty cell
                // counts as existing content.
                String existing = cell.Formula as String;
                // With OverwriteExisting off, a filled cell is left untouched and OverwriteBlock
                // is returned; without a Preferences instance the write always goes ahead.
                if (Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance() != null)
                {
                    if (!Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance().OverwriteExisting)
                    {
                        // if existing is not empty - we can't overwrite
                        if (!String.IsNullOrEmpty(existing))
                        {
                            return CellWriteResult.OverwriteBlock;
                        }
                    }
                }

                // Value2 takes the object as it is; Excel enters a string that starts with = as a
                // formula, which is how generated formulas reach the sheet.
                cell.Value2 = value;

                // Date formatting
                if (formatAsDate || (value is DateTime))
                {
                    // Either a DateTime value or the formatAsDate flag gives the day-month-year
                    // display.
                    cell.NumberFormat = "dd-mmm-yyyy";
                }
                else
                {
                    // remove any date formatting that might be retained after a date TALVELIX formulae is replaced by a static value
                    // check current NumberFormat on the cell
                    String existingFormat = cell.NumberFormat as String;
                    // Only the exact dd-mmm-yyyy format is reset; any other number format on the
                    // cell is kept.
                    if (String.IsNullOrEmpty(existingFormat) == false && existingFormat.Equals("dd-mmm-yyyy"))
                    {
                        // Reset the cell to General formatting
                        cell.NumberFormat = "General";
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    // Logging the value has its own try, so a failure there can't stop the
                    // exception from being logged and Fail returned.
                    LogMessage(NSpring.Logging.Level.Exception, "Error trying to write value: {0}", value);
                }
                catch { }
                LogError(e);
                return CellWriteResult.Fail;
            }
            finally
            {
                RestoreOriginalUICulture();
            }

            return CellWriteResult.OK;
        }

        /// <summary>
        /// Takes coordinates as {row, col}, the layout of KEEPALIVE_CELL.
        /// </summary>
        public static Boolean WriteToHiddenCell(Worksheet sheet, int[] coords, String value)
        {
            return WriteToHiddenCell(sheet, coords[0], coords[1], value);
        }

        /// <summary>
        /// Writes text to a cell of a hidden sheet, clearing the cell when value is null or empty;
        /// any exception gives false.
        /// </summary>
        public static Boolean WriteToHiddenCell(Worksheet sheet, int row, int col, String value)
        {
            ApplySafeUICulture();
            Range cell = null;
            try
            {
                // Reading HiddenWorkbook creates the hidden workbook when it is missing, so this
                // check also makes sure it exists before the write.
                if (HiddenWorkbook != null)
                {
                    cell = sheet.Cells[row, col] as Range;
                    if (String.IsNullOrEmpty(value))
                    {
                        cell.ClearContents();
                    }
                    else
                    {
                        cell.Value2 = value;
                    }
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                RestoreOriginalUICulture();
            }

            return true;
        }

        /// <summary>
        /// Writes one field's output starting at the active cell and leaves the selection where the
        /// next field belongs. A field name goes first when ShowFieldNames is set; then exactly one
        /// of these runs, in this priority: a formula per cell of dateRange, a modifier range, a
        /// ranked block, or a single formula. A non-OK result from any step is returned at once; an
        /// exception is logged and gives Fail.
        /// </summary>
        public static CellWriteResult WriteFormulaToCell(TalvelixFormulaParams formulaParams, Range dateRange, Boolean isDateValue)
        {
            ApplySafeUICulture();

            // Fetched before the try so the inner finally can release them; that finally also runs
            // on the early returns.
            Window actWin = ExcelApp.ActiveWindow;
            Worksheet activeSheet = ExcelApp.ActiveSheet as Worksheet;
            Range startCell = null;
            CellWriteResult ret = CellWriteResult.OK;
            
            try
            {
                if (activeSheet != null)
                {
                    try
                    {
                        // Anchors the start position, which the multi-field step at the end
                        // measures from.
                        startCell = activeSheet.Cells[actWin.ActiveCell.Row, actWin.ActiveCell.Column] as Range;

                        if (formulaParams.ShowFieldNames)
                        {
                            ret = WriteToCell(actWin.ActiveCell, formulaParams.FieldDisplayName);
                            if (ret != CellWriteResult.OK)
                            {
                                return ret;
                            }
                        }

                        // Write formula to this cell, then move to next cell
                        if (Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance() != null && Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance().HorizontalOutput)
                        {
                            // Move across one row for field name
                            if (formulaParams.ShowFieldNames)
                            {
                                // With HorizontalOutput a field's values run down a column, so the
                                // field name moves the cursor one row down; otherwise it moves one
                                // column right, as in the branch below.
                                SelectCell(activeSheet, actWin.ActiveCell.Row + 1, actWin.ActiveCell.Column);
                            }
                            // A supplied dateRange takes priority over any modifier or ranked
                            // settings on formulaParams.
                            if (dateRange != null)
                            {
                                ret = WriteDateRange(true, dateRange, formulaParams, actWin, activeSheet, isDateValue);
                                if (ret != CellWriteResult.OK)
                                {
                                    return ret;
                                }
                            }
                            else if (formulaParams.HasModifierRange)
                            {
                                ret = WriteModifierRange(true, formulaParams, actWin, activeSheet, isDateValue);
                                if (ret != CellWriteResult.OK)
                                {
                                    return ret;
                                }
                            }
                            else if (formulaParams.HasRankedRange)
                            {
                                // The ranked block writes all its cells in one assignment and
                                // leaves the active cell where it was, unlike the date and
                                // modifier paths, which step the selection after each cell.
                                ret = WriteRankedRangeBlock(true, formulaParams, actWin, activeSheet, isDateValue);
                                if (ret != CellWriteResult.OK)
                                {
                                    return ret;
                                }
                            }
                            else
                            {
                                // The single-formula path writes the active cell without moving
                                // it.
                                ret = WriteToCell(actWin.ActiveCell, formulaParams.ToString(), isDateValue);
                                if (ret != CellWriteResult.OK)
                                {
                                    return ret;
                                }
                            }
                        }
                        else
                        {
                            // Move across one column for field name
                            if (formulaParams.ShowFieldNames)
                            {
                                SelectCell(activeSheet, actWin.ActiveCell.Row, actWin.ActiveCell.Column + 1);
                            }

                            if (dateRange != null)
                            {
                                ret = WriteDateRange(false, dateRange, formulaParams, actWin, activeSheet, isDateValue);
                                if (ret != CellWriteResult.OK)
                                {
                                    return ret;
                                }
                            }
                            else if (formulaParams.HasModifierRange)
                            {
                                ret = WriteModifierRange(false, formulaParams, actWin, activeSheet, isDateValue);
                                if (ret != CellWriteResult.OK)
                                {
                                    return ret;
                                }
                            }
                            else if (formulaParams.HasRankedRange)
                            {
                                ret = WriteRankedRangeBlock(false, formulaParams, actWin, activeSheet, isDateValue);
                                if (ret != CellWriteResult.OK)
                                {
                                    return ret;
                                }
                            }
                            else
                            {
                                ret = WriteToCell(actWin.ActiveCell, formulaParams.ToString(), isDateValue);
                                if (ret != CellWriteResult.OK)
                                {
                                    return ret;
                                }
                            }
                        }

                        // For multi-field output the cursor moves to the next field's start.
                        // Example without HorizontalOutput: start B2, name in B2, formula in C2,
                        // next field at B3 (one row below the active cell, start column). With
                        // HorizontalOutput: name in B2, formula in B3, next field at C2 (start
                        // row, one column right of the active cell).
                        if (formulaParams.MultiField)
                        {
                            if (Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance() != null && Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance().HorizontalOutput)
                            {
                                // Move back to first field and add one to the column
                                SelectCell(activeSheet, startCell.Row, actWin.ActiveCell.Column + 1);
                            }
                            else
                            {
                                // Move back to first field and one row down
                                SelectCell(activeSheet, actWin.ActiveCell.Row + 1, startCell.Column);
                            }

                        }

                        return CellWriteResult.OK;
                        
                    }
                    catch (Exception e)
                    {
                        LogError(e);
                    }
                    finally
                    {
                        // Released once the write has finished or failed, including after the
                        // early returns above.
                        if (startCell != null) Marshal.ReleaseComObject(startCell);
                        if (activeSheet != null) Marshal.ReleaseComObject(activeSheet);
                        if (actWin != null) Marshal.ReleaseComObject(actWin);
                    }
                }
            }
            finally
            {
                RestoreOriginalUICulture();
            }

            // Reached when there is no active worksheet or an exception was logged above.
            return CellWriteResult.Fail;
        }

        /// <summary>
        /// Probes Excel by calling Goto with a reference that is not a valid name, and only when an
        /// active worksheet exists; a successful call gives false.
        /// </summary>
        public static Boolean IsEditing()
        {
            if (ExcelApp != null)
            {
                try
                {
                    if (ActiveSheetAvailable)
                    {
                        ExcelApp.Goto("###", Type.Missing);
                    }
                }
                catch (Exception e)
                {
                    // Only a failure whose message starts with Exception, in any case, counts as
                    // editing; any other message gives false.
                    if (e.Message.StartsWith("Exception", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Number format for a block write: the date format when formatAsDate is set or value is a
        /// DateTime, otherwise General, so the result is never null.
        /// </summary>
        private static String getCellFormat(Boolean formatAsDate, Object value)
        {
            String ret = null;

            // Date formatting
            if (formatAsDate || (value is DateTime))
            {
                ret = "dd-mmm-yyyy";
            }
            else
            {
                ret = "General";
            }

            return ret;
        }

        /// <summary>
        /// Inserts or Modifies the value for the Rank specified in the formula
        /// </summary>
        /// <param name="formulaParams">Formula to be updated</param>
        /// <param name="rank">Ranking value</param>
        private static void updateRankValue(ref TalvelixFormulaParams formulaParams, int rank)
        {
            // Three cases follow: a literal Rank=n is rewritten, a Rank="& concatenation gets
            // +rank added to its cell expression, and an identifier with neither gets ;Rank=n
            // added.
            String matchPattern = "Rank=([0-9]+)";
            String cellRefRankOnwards = "Rank=\"&";

            // Check for a hard coded Rank value in the string Rank=x, and replace with new value
            if (Regex.IsMatch(formulaParams.Identifier.Value, matchPattern, RegexOptions.IgnoreCase))
            {
                // Every Rank=digits match, in any case, becomes Rank=rank. Example: ID;rank=3 with
                // rank 5 gives ID;Rank=5.
                formulaParams.Identifier.Value = Regex.Replace(formulaParams.Identifier.Value,
                                                                    matchPattern,
                                                                    String.Format("Rank={0}", rank),
                                                                    RegexOptions.IgnoreCase);
            }
            else if (formulaParams.Identifier.Value.ToLowerInvariant().Contains(cellRefRankOnwards.ToLowerInvariant()))
            {
                // check for concatenations
                int startIndex = formulaParams.Identifier.Value.ToLowerInvariant().IndexOf(cellRefRankOnwards.ToLowerInvariant());
                // endIndex is the next & after the concatenation start, which ends the cell
                // expression. Example: "ID;Rank="&B2&";X" with rank 2 becomes
                // "ID;Rank="&B2+2&";X".
                int endIndex = formulaParams.Identifier.Value.IndexOf("&", startIndex + cellRefRankOnwards.Length);
                if (endIndex < 0)
                {
                    // it was the last one in the string
                    if (formulaParams.Identifier.IsLiteral)
                    {
                        // The expression runs to the end of the string, so a literal identifier is
                        // opened with a quote and marked non-literal before +rank is appended;
                        // Rank="&B2 with rank 2 ends as Rank="&B2+2.
                        formulaParams.Identifier.Value = String.Format("\"{0}", formulaParams.Identifier.Value);
                        formulaParams.Identifier.IsLiteral = false;
                    }
                    endIndex = formulaParams.Identifier.Value.Length;
                }
                // Rank 0 leaves the cell expression as it is, so the referenced cell's value is
                // used unchanged.
                if (rank > 0)
                {
                    formulaParams.Identifier.Value = String.Format("{0}+{1}{2}",
                                                            formulaParams.Identifier.Value.Substring(0, endIndex),
                                                            rank,
                                                            formulaParams.Identifier.Value.Substring(endIndex));
                }

            }
            else
            {
                String identifierVal = formulaParams.Identifier.Value;

                // With no rank present, ;Rank=n goes before a closing quote when there is one:
                // "ABC" with rank 2 gives "ABC;Rank=2", while ABC gives ABC;Rank=2.
                if (identifierVal.EndsWith("\""))
                {
                    identifierVal = String.Format("{0};Rank={1}\"", identifierVal.Substring(0, identifierVal.Length - 1), rank);
                }
                else
                {
                    identifierVal = String.Format("{0};Rank={1}", identifierVal, rank);
                }

                formulaParams.Identifier.Value = identifierVal;
            }
        }

        /// <summary>
        /// Inserts or Modifies the value for the Modifier specified in the formula
        /// </summary>
        /// <param name="modifier">Modifier to be updated</param>
        /// <param name="rank">Ranking value</param>
        /// <param name="isLiteral">Whether the modifier is a literal value</param>
        private static String getUpdatedModifierValue(String modifier, int rank, Boolean isLiteral)
        {
            String ret = modifier;

            // For a literal, every run of digits becomes the rank: Top10 with rank 3 gives Top3,
            // and a literal without digits is unchanged. A non-literal gets + rank appended, A1
            // becoming A1 + 3, except at rank 0, where it is returned unchanged.
            String matchPattern = "([0-9]+)";

            // Check for a hard coded numeric value in the modifier, and replace with new value
            if (isLiteral)
            {
                if (Regex.IsMatch(modifier, matchPattern, RegexOptions.IgnoreCase))
                {
                    ret = Regex.Replace(modifier,
                                        matchPattern,
                                        rank.ToString(),
                                        RegexOptions.IgnoreCase);
                }
            }
            else if (rank > 0)
            {
                // We need to concatenate rank
                ret = String.Format("{0} + {1}", modifier, rank);
            }

            return ret;
        }

        /// <summary>
        /// Returns the text after the first Rank=, matched in any case, up to the next semicolon or
        /// the end, with every double quote removed; null when absent. Example: ID;Rank=12;X gives
        /// 12, and ID;Rank=12" also gives 12.
        /// </summary>
        public static String GetRankFromFormula(String formula)
        {
            String ret = null;

            int rankIndex = formula.IndexOf(RANK_PREFIX, StringComparison.OrdinalIgnoreCase);

            if (rankIndex >= 0)
            {
                // end > 0 treats a missing semicolon, where IndexOf gives -1, as running to the
                // end of the formula.
                int end = formula.IndexOf(";", rankIndex);
                ret = formula.Substring(rankIndex + RANK_PREFIX.Length,
                                        (end > 0 ? end : formula.Length) - (rankIndex + RANK_PREFIX.Length)
                                       ).Replace("\"", String.Empty);
            }
            return ret;
        }

        /// <summary>
        /// Same scan for RankType=, but the match is exact-case and quotes are kept:
        /// X;RankType=Top;Y gives Top, and null when absent.
        /// </summary>
        public static String GetRankTypeFromFormula(String formula)
        {
            String ret = null;
            if (formula.Contains(RANK_TYPE_PREFIX))
            {
                int rankTypeIndex = formula.IndexOf(RANK_TYPE_PREFIX);
                int end = formula.IndexOf(";", rankTypeIndex);
                ret = formula.Substring(rankTypeIndex + RANK_TYPE_PREFIX.Length,
                                        (end > 0 ? end : formula.Length) - (rankTypeIndex + RANK_TYPE_PREFIX.Length));
            }

            return ret;
        }

        /// <summary>
        /// Writes a column or row of week days, latest first, for the date range of the formula
        /// and returns the range written.
        /// </summary>
        public static Range WriteDateRange(TalvelixFormulaParams formulaParams)
        {
            ApplySafeUICulture();

            Window actWin = null;
            Worksheet activeSheet = null;
            Range firstCell = null;
            Range lastCell = null;
            Range startCell = null;
            Range previousCell = null;
            try
            {
                actWin = ExcelApp.ActiveWindow;
                activeSheet = ExcelApp.ActiveSheet as Worksheet;
                if (activeSheet != null && formulaParams.DateRange != null)
                {
                    try
                    {
                        startCell = (Range)activeSheet.Cells[actWin.ActiveCell.Row, actWin.ActiveCell.Column];
                        // The latest data date comes back from dxsi as an OLE Automation serial
                        // number and anchors the formula's date range; a result that is not a
                        // double makes the cast throw, and the silent catch below ends the method
                        // with null.
                        DateTime latestDate = DateTime.FromOADate((double)EvaluateSysInfo("LatestDataDate"));
                        DateRange dates = formulaParams.DateRange.getToDateRange(latestDate, false);

                        // Move past the field name
                        try
                        {
                            if (formulaParams.ShowFieldNames)
                            {
                                if (Preferences.getInstance() != null && Preferences.getInstance().HorizontalOutput)
                                {
                                    SelectCell(activeSheet, startCell.Row + 1, startCell.Column);
                                }
                                else
                                {
                                    SelectCell(activeSheet, startCell.Row, startCell.Column + 1);
                                }
                            }
                        }
                        catch { }

                        // firstCell is where the first date goes, after any field-name shift.
                        firstCell = (Range)activeSheet.Cells[actWin.ActiveCell.Row, actWin.ActiveCell.Column];

                        // Dates are visited newest first, one day at a time, from dates.To back to
                        // dates.From.
                        DateTime date = dates.To;
                        while (date >= dates.From)
                        {
                            // Starts as Fail, so a weekend day neither updates previousCell nor
                            // moves the cursor, and the next weekday lands in the same cell.
                            CellWriteResult result = CellWriteResult.Fail;

                            // Skip weekends
                            if (date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday)
                            {
                                // AbsoluteDates writes fixed date values; otherwise the sheet
                                // recalculates the dates from the latest data date.
                                if (formulaParams.AbsoluteDates)
                                {
                                    result = WriteToCell(actWin.ActiveCell, date);
                                }
                                else if (date == dates.To)
                                {
                                    // The newest date is a live dxsi formula rather than a fixed
                                    // value.
                                    result = WriteToCell(actWin.ActiveCell, "=dxsi(\"LatestDataDate\")", true);
                                    previousCell = firstCell;
                                }
                                else
                                {
                                    // Previous week day relative to the cell written before
                                    String previousAddress = GetRangeAddress(previousCell, false, false);
                                    // WEEKDAY gives 2 for Monday, so a Monday steps back three
                                    // days to Friday and any other day steps back one. Example:
                                    // previous cell C5 gives =IF(WEEKDAY(C5)=2,C5-3,C5-1).
                                    result = WriteToCell(actWin.ActiveCell, String.Format("=IF(WEEKDAY({0})=2,{0}-3,{0}-1)", previousAddress), true);
                                }

                                if (result != CellWriteResult.OK)
                                {
                                    // Any failed write, including OverwriteBlock, ends the loop;
                                    // the cells written so far still form the returned range.
                                    break;
                                }

                                lastCell = (Range)activeSheet.Cells[actWin.ActiveCell.Row, actWin.ActiveCell.Column];
                            }

                            date = date.AddDays(-1);

                            if (result == CellWriteResult.OK)
                            {
                                previousCell = actWin.ActiveCell;
                            }

                            // The cursor moves only while another date remains, so it stays on the
                            // last cell written.
                            if (result == CellWriteResult.OK && date >= dates.From)
                            {
                                try
                                {
                                    // With HorizontalOutput the dates run down one column (row +
                                    // 1); otherwise across one row (column + 1).
                                    if (Preferences.getInstance() != null && Preferences.getInstance().HorizontalOutput)
                                    {
                                        // Move across one row
                                        if (!SelectCell(activeSheet, actWin.ActiveCell.Row + 1, actWin.ActiveCell.Column))
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Move across one column
                                        if (!SelectCell(activeSheet, actWin.ActiveCell.Row, actWin.ActiveCell.Column + 1))
                                        {
                                            break;
                                        }
                                    }
                                }
                                catch
                                {
                                    break;
                                }
                            }
                        }

                        // When no date was written, the returned range is just the first cell.
                        if (lastCell == null && firstCell != null)
                        {
                            lastCell = firstCell;
                        }

                        // Move back to the start and on to the next field
                        SelectCell(startCell);
                        try
                        {
                            // The selection goes back to the start and then one step the other
                            // way, to where the next field begins: one column right with
                            // HorizontalOutput, one row down otherwise.
                            if (Preferences.getInstance() != null && Preferences.getInstance().HorizontalOutput)
                            {
                                SelectCell(activeSheet, startCell.Row, startCell.Column + 1);
                            }
                            else
                            {
                                SelectCell(activeSheet, startCell.Row + 1, startCell.Column);
                            }
                        }
                        catch { }
                    }
                    catch { }

                    if (firstCell != null && lastCell != null)
                    {
                        // Range spanning firstCell to lastCell; those two are released in finally,
                        // while the returned range is left to the caller.
                        return activeSheet.Range[firstCell, lastCell];
                    }
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }
            finally
            {
                RestoreOriginalUICulture();

                if (startCell != null) Marshal.ReleaseComObject(startCell);
                if (previousCell != null) Marshal.ReleaseComObject(previousCell);
                if (firstCell != null) Marshal.ReleaseComObject(firstCell);
                if (lastCell != null) Marshal.ReleaseComObject(lastCell);
                if (activeSheet != null) Marshal.ReleaseComObject(activeSheet);
                if (actWin != null) Marshal.ReleaseComObject(actWin);
            }

            return null;
        }

        /// <summary>
        /// Returns the displayed Text of a hidden-sheet cell, which follows the cell's number
        /// format; null when there is no hidden workbook or anything throws.
        /// </summary>
        public static String ReadFromHiddenCell(Worksheet sheet, int row, int col)
        {
            ApplySafeUICulture();
            try
            {
                if (HiddenWorkbook != null)
                {
                    return ((Range)sheet.Cells[row, col]).Text as String;
                }
            }
            catch { }
            finally
            {
                RestoreOriginalUICulture();
            }

            return null;
        }

        /// <summary>
        /// Write-only wrapper that sets Excel's ScreenUpdating under the UI culture.
        /// </summary>
        public static Boolean ScreenUpdating
        {
            set
            {
                ApplySafeUICulture();
                try
                {
                    ExcelApp.ScreenUpdating = value;
                }
                finally
                {
                    RestoreOriginalUICulture();
                }
            }
        }
 
        #endregion

        #region Wrapper for external calls
        /// <summary>
        /// Evaluates a formula in Excel and returns the first successful result; null for a null or
        /// empty formula or after MAX_RETRIES failed attempts, each logged at Debug level. Example:
        /// two throws and then a success return the third attempt's value.
        /// </summary>
        public static Object Evaluate(String formula)
        {
            Boolean ret = false;
            int retries = 0;

            if (!String.IsNullOrEmpty(formula))
            {
                ApplySafeUICulture();
                // ActiveSheetAvailable nests its own culture pair inside this one.
                if (!ActiveSheetAvailable)
                {
                    //if this is checked before creating the workbook, excel may fail, due to timing
                    //creating it here should have no effect on a workbook that is already open
                    ExcelApp.Workbooks.Add(String.Empty);
                }

                try
                {
                    // The loop ends either by returning a result or when retries reaches
                    // MAX_RETRIES.
                    while (!ret && retries < MAX_RETRIES)
                    {
                        try
                        {
                            return ExcelApp.Evaluate(formula);
                        }
                        catch (Exception e)
                        {
                            LogMessage(Level.Debug, e.ToString());
                            retries++;
                        }
                    }
                }
                finally
                {
                    RestoreOriginalUICulture();
                }
            }
            return null;
        }


        /// <summary>
        /// Wraps parameter in a dxsi formula, so LatestDataDate becomes =dxsi("LatestDataDate");
        /// the parameter is inserted as it is.
        /// </summary>
        public static object EvaluateSysInfo(string parameter)
        {
            return Evaluate(String.Format("=dxsi(\"{0}\")", parameter));
        }

        /// <summary>
        /// Only a non-empty string result is converted to the original culture's format; a
        /// non-string result, which the as cast turns into null, returns null.
        /// </summary>
        public static object EvaluateSysInfoDate(string parameter)
        {
            String dateString = Evaluate(String.Format("=dxsi(\"{0}\")", parameter)) as String;
            if (!String.IsNullOrEmpty(dateString))
            {
                return AddinHelper.DateToLocal(dateString);
            }
            return dateString;
        }

        /// <summary>
        /// Reparses a date string written in Excel's UI culture and reformats it for the original
        /// culture; when either culture is unknown, both are the same object or parsing fails, the
        /// input comes back unchanged. ToString with a format provider uses the general G pattern,
        /// so the output includes a time part.
        /// </summary>
        public static String DateToLocal(String dateString)
        {
            if (m_originalCulture != null && 
                m_uiCulture != null && 
                m_originalCulture != m_uiCulture)
            {
                try
                {
                    DateTime dt = DateTime.Parse(dateString, m_uiCulture.DateTimeFormat);
                    return dt.ToString(m_originalCulture.DateTimeFormat);
                }
                catch { }
            }

            return dateString;
        }


        /// <summary>
        /// Triggers login through dxlogin, then polls SharedData from its XML store up to five
        /// times, 500 ms apart, until it reports a login. Returns true whenever no exception
        /// occurs, even if the login never shows up, so IsLoggedIn tells the outcome.
        /// </summary>
        public static Boolean Login()
        {
            try
            {
                Evaluate("=dxlogin()");  // HARDCODED RTDFunction name

                // The condition is tested before each attempt, so data already logged in skips
                // polling; otherwise the wait is at most about 2.5 seconds.
                for (int i = 0; (m_sharedData == null || !m_sharedData.IsLoggedIn) && i < 5; i++)
                {
                    m_sharedData = SharedData.DeserializeFromXml();
                    Thread.Sleep(500);
                }

                if (m_sharedData != null && m_sharedData.IsLoggedIn)
                {
                    // Puts a dxsi userName formula in cell A1 of the summary sheet; Logout clears
                    // the same cell.
                    WriteToHiddenCell(SummarySheet, KEEPALIVE_CELL, "=dxsi(\"userName\")");   // HARDCODED RTDFunction name

                    LogMessage(NSpring.Logging.Level.Info, "Logged in: {0}", m_sharedData.UserName);
                    LogMessage(NSpring.Logging.Level.Info, "Client type: {0}", m_sharedData.ClientType);
                }

                return true;
            }
            catch (Exception e)
            {
                // Errors are shown to the user and false is returned.
                RaiseError(e); 
            }

            return false;
        }

        /// <summary>
        /// Mirror of Login using dxlogout and at most three polls; once logged out, the keep-alive
        /// cell is cleared. Exceptions are swallowed and give false.
        /// </summary>
        public static Boolean Logout()
        {
            try
            {
                Evaluate("=dxlogout()");   // HARDCODED RTDFunction name

                // Polling runs only while the current data still reports a login, so a null
                // SharedData skips it.
                for (int i = 0; m_sharedData != null && m_sharedData.IsLoggedIn && i < 3; i++)
                {
                    m_sharedData = SharedData.DeserializeFromXml();
                    Thread.Sleep(500);
                }

                if (m_sharedData == null || !m_sharedData.IsLoggedIn)
                {
                    WriteToHiddenCell(SummarySheet, KEEPALIVE_CELL, String.Empty);

                    LogMessage(NSpring.Logging.Level.Info, "Logged out");
                }

                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Triggers the dxrefresh function; its result and any exception are discarded.
        /// </summary>
        public static void Refresh() // HARDCODED Excel Function
        {
            try
            {
                Evaluate("=dxrefresh()");
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// A property is permitted when the user is connected and logged in and holds permission
        /// for at least one of its comma-separated categories; for a non-internal user that
        /// category also needs the property to be neither deprecated nor hidden. An empty category
        /// asks hasPermission with an empty string.
        /// </summary>
        public static Boolean IsPermitted(ApiMethodDefinition method, ApiProperty prop)
        {
            Boolean ret = true;

            if (SharedData == null || !SharedData.IsConnected || !SharedData.IsLoggedIn)
            {
                return false;   // to be defered to save time
            }
            else if (String.IsNullOrEmpty(prop.Category))
            {
                return SharedData.hasPermission(String.Empty);
            }

            // Categories are split on commas without trimming, so "A, B" yields A and " B".
            // Example: A,B with permission only for B and a visible property returns true on the
            // second category.
            String[] cats = prop.Category.Split(',');
            foreach (String cat in cats)
            {
                ret = SharedData.hasPermission(cat);
                if (ret && !AddinHelper.IsInternalUser)
                {
                    if (prop.Deprecated || (prop.Hidden.HasValue && prop.Hidden.Value))
                    {
                        ret = false;
                    }
                }
                // The result is whatever the last checked category gave, so false comes only after
                // every category fails.
                if (ret)
                {
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Prefers the external display name for the original culture, falling back to
        /// ShortDisplayName when there is none or it is empty; null for a null property.
        /// </summary>
        public static String GetPropertyDisplayName(ApiProperty prop)
        {
            String ret = null;

            if (prop != null)
            {
                if (prop.ExternalNames != null)
                {
                    ExternalName extName = prop.ExternalNames.Find(m_originalCulture);
                    if (extName != null)
                    {
                        ret = extName.DisplayName;
                    }
                }
                if (string.IsNullOrEmpty(ret))
                {
                    ret = prop.ShortDisplayName;
                }
            }

            return ret;
        }

        /// <summary>
        /// Same lookup, using the external Name and falling back to the property's Name.
        /// </summary>
        public static String GetPropertyName(ApiProperty prop)
        {
            String ret = null;

            if (prop != null)
            {
                if (prop.ExternalNames != null)
                {
                    ExternalName extName = prop.ExternalNames.Find(m_originalCulture);
                    if (extName != null)
                    {
                        ret = extName.Name;
                    }
                }
                if (string.IsNullOrEmpty(ret))
                {
                    ret = prop.Name;
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the external Name, not its DisplayName, for the original culture and falls back to
        /// the group's DisplayName; exceptions are logged and return whatever was found so far.
        /// </summary>
        public static String GetGroupDisplayName(PropertyGroup group)
        {
            String ret = null;
            try
            {
            if (group != null)
            {
                if (group.ExternalNames != null)
                {
                    ExternalName extName = group.ExternalNames.Find(m_originalCulture);
                    if (extName != null)
                    {
                        ret = extName.Name;
                    }
                }
                if (string.IsNullOrEmpty(ret))
                {
                    ret = group.DisplayName;
                }
            }
            }catch(Exception ex)
            {
                LogError(ex);
            }
            return ret;
        }

        /// <summary>
        /// Same pattern as GetGroupDisplayName, without the exception handling.
        /// </summary>
        public static String GetRankMaximumDisplayName(RankMaximum rankMaximum)
        {
            String ret = null;

            if (rankMaximum != null)
            {
                if (rankMaximum.ExternalNames != null)
                {
                    ExternalName extName = rankMaximum.ExternalNames.Find(m_originalCulture);
                    if (extName != null)
                    {
                        ret = extName.Name;
                    }
                }
                if (string.IsNullOrEmpty(ret))
                {
                    ret = rankMaximum.DisplayName;
                }
            }

            return ret;
        }

        /// <summary>
        /// Looks the method up by name in the field configuration; a null lookup result gives
        /// false.
        /// </summary>
        public static Boolean CanViewFields(String methodName)
        {
            return CanViewFields(FieldConfig.getInstance(false).MethodDefinitions.findDataDefinitionSet(methodName));
        }

        /// <summary>
        /// True as soon as one property in any of the method's data definitions passes IsPermitted;
        /// a null method or no permitted property gives false.
        /// </summary>
        public static Boolean CanViewFields(ApiMethodDefinition method)
        {
            if (method != null)
            {
                foreach (ApiDataDefinition definition in method.DataDefinitions)
                {
                    foreach (ApiProperty property in definition.Properties.Values)
                    {
                        if (AddinHelper.IsPermitted(method, property))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Lists the configured methods the user may use: one whose Namespace contains Client needs
        /// HasClientDataVisibility, hidden ones are left out, and at least one field must be
        /// viewable.
        /// </summary>
        public static List<ApiMethodDefinition> GetPermissionedMethodDefinitions()
        {
            List<ApiMethodDefinition> ret = new List<ApiMethodDefinition>();

            foreach (ApiMethodDefinition defn in FieldConfig.getInstance(false).MethodDefinitions.Values)
            {
                if (!defn.Namespace.Contains("Client") || AddinHelper.SharedData.HasClientDataVisibility)
                {
                    if (!defn.Hidden.Value && AddinHelper.CanViewFields(defn))
                    {
                        ret.Add(defn);
                    }
                }
            }
            return ret;
        }

        public static ApiMethodDefinition GetMethodDefinition(String methodName)
        {
            return FieldConfig.getInstance(false).MethodDefinitions.findDataDefinitionSet(methodName);
        }

        #region Error/Event Handlers

        public static void RaiseError(Exception ex)
        {
            RaiseError(ex, false);
        }

        /// <summary>
        /// Logs the exception, then shows either a plain message box or the EmailForm dialog,
        /// chosen by forceStandardMsgBox and the UseAdvancedEmail preference. Any exception while
        /// reporting is swallowed, so showing an error can't throw back into the caller.
        /// </summary>
        public static void RaiseError(Exception ex, bool forceStandardMsgBox)
        {
            try
            {
                LogError(ex);

                if (forceStandardMsgBox || !Preferences.getInstance().UseAdvancedEmail)
                {
                    MessageBox.Show(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    EmailForm form = new EmailForm(ex);

                    // Shown modally, owned by a window wrapper for the current process.
                    form.ShowDialog(WindowWrapper.FromCurrentProcess);
                }
            }
            catch { }
        }

        /// <summary>
        /// Goes through Logger, which may create the logger on first use.
        /// </summary>
        public static void LogError(Exception ex)
        {
            RtdLogging.LogError(Logger, ex);
        }

        public static void LogMessage(Level logLevel, String format, params object[] args)
        {
            RtdLogging.LogMessage(Logger, logLevel, format, args);
        }

        public static void LogMessage(Level logLevel, String message)
        {
            RtdLogging.LogMessage(Logger, logLevel, message);
        }

        public static void LogMessage(String message)
        {
            LogMessage(NSpring.Logging.Level.Info, message);
        }

        #endregion

        #region Logging

        /// <summary>
        /// Calls InitialiseLogging lazily; if that failed, this returns null and the next access
        /// tries again.
        /// </summary>
        public static RtdLogging Logger
        {
            get
            {
                if (m_logging == null)
                {
                    InitialiseLogging();
                }

                return m_logging;
            }
        }

        /// <summary>
        /// Loads local configuration before creating the logger in the configured log directory;
        /// any failure is swallowed and leaves m_logging as it was.
        /// </summary>
        public static  void InitialiseLogging()
        {
            try
            {
                RtdLocalConfig.init();
                m_logging = new RtdLogging(LOG_APP_NAME,AddinConfig.Instance.LogDirectoryName);

                var enabled = Logger.LoggingEnabled;
            
            }
            catch
            {
            }
        }   

        /// <summary>
        /// Closes the logger if one was created; m_logging keeps the closed instance.
        /// </summary>
        public static void FinaliseLogging()
        {
            if (m_logging != null)
            {
                m_logging.Close();
            }
        }
        #endregion
    
        #region cell range selection
        /// <summary>
        /// Uses the default title and prompt.
        /// </summary>
        public static string GetCellRangeFromUser()
        {
            return GetCellRangeFromUser(null, null);
        }
        /// <summary>
        /// Asks the user to select a cell range and returns its address,
        /// without the sheet reference when it is the active sheet
        /// </summary>
        public static string GetCellRangeFromUser(string title, string prompt)
        {
            ApplySafeUICulture();

            string ret = null;
            try
            {
                if (string.IsNullOrEmpty(title))
                {
                    title = "Select Cell";
                }
                if (string.IsNullOrEmpty(prompt))
                {
                    prompt = "Please select a cell";
                }

                if (RangeBoxOpened != null)
                {
                    RangeBoxOpened(null, null);
                }

                Object selection = null;
                try
                {
                    // Type 8 makes Excel's InputBox return a Range; cancelling returns something
                    // else, so the cast below yields null and the method returns null.
                    selection = AddinHelper.ExcelApp.InputBox(prompt,title, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 8);
                }
                finally
                {
                    if (RangeBoxClosed != null)
                    {
                        RangeBoxClosed(null, null);
                    }
                }

                Range selectedRange = selection as Range;
                if (selectedRange != null)
                {
                    // Asks for an external address, which carries workbook and sheet, e.g.
                    // '[Book1.xlsx]My Sheet'!$B$2:$C$4; removing $, then quotes, then the leading
                    // bracketed part leaves My Sheet!B2:C4.
                    ret = selectedRange.Address[Type.Missing, Type.Missing, XlReferenceStyle.xlA1, true, Type.Missing];
                    ret = ret.Replace("$", string.Empty);
                    ret = ret.Replace("'", string.Empty);
                    ret = Regex.Replace(ret, "^\\[.*\\]", string.Empty);

                    // A sheet matching the active one, in any case, is dropped, giving B2:C4;
                    // another sheet whose name has a space is quoted again, giving 'My
                    // Sheet'!B2:C4.
                    string activeSheet = AddinHelper.ActiveSheetName;
                    if (!string.IsNullOrEmpty(activeSheet))  
                    {
                        // check whether want to strip off sheet ref
                        int sheetSplit = ret.IndexOf('!', 0);
                        string sheetRef = ret.Substring(0, sheetSplit);

                        if (!string.IsNullOrEmpty(sheetRef) && sheetRef.Equals(activeSheet, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // remove current sheet part from range
                            ret = ret.Replace(activeSheet + "!", string.Empty);
                        }
                        else if(sheetRef.Contains(" "))
                        {
                            ret = ret.Replace(sheetRef, string.Format("'{0}'", sheetRef));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AddinHelper.RaiseError(e);
            }

            AddinHelper.RestoreOriginalUICulture();

            return ret;
        }
        #endregion

        /// <summary>
        /// Scales the form and all nested controls by DpiX/96. For example, 120 DPI gives 1.25, so
        /// a 500 px wide form becomes 625 px.
        /// </summary>
        public static void ScaleControls(Form form)
        {
            // Layout is suspended while sizes change and performed once at the end.
            form.SuspendLayout();

            var scaleFactor = form.CreateGraphics().DpiX / 96f;

            // Size and on-screen position are both multiplied by the factor and truncated to whole
            // pixels.
            form.ClientSize = new Size(
                width: (int)(form.Width * scaleFactor),
                height: (int)(form.Height * scaleFactor));

            form.Location = new Point(
                x: (int)(form.Location.X * scaleFactor),
                y: (int)(form.Location.Y * scaleFactor));

            // Only direct children are passed here; ScaleControl recurses into their children.
            foreach (var control in form.Controls.OfType<Control>())
                ScaleControl(control, scaleFactor);

            form.ResumeLayout(false);
            form.PerformLayout();
        }

        /// <summary>
        /// Scales one control's size and position, then its children's. Example at 144 DPI (factor
        /// 1.5): 80 by 20 at (10, 10) becomes 120 by 30 at (15, 15); the int cast truncates, so 75
        /// at factor 1.25 gives 93, not 94.
        /// </summary>
        private static void ScaleControl(Control control, float scaleFactor)
        {
            control.SuspendLayout();

            control.Height = (int)(control.Height * scaleFactor);
            control.Width = (int)(control.Width * scaleFactor);
            control.Location = new Point(
                x: (int)(control.Location.X * scaleFactor),
                y: (int)(control.Location.Y * scaleFactor));

            foreach (var subcontrol in control.Controls.OfType<Control>())
                ScaleControl(subcontrol, scaleFactor);

            control.ResumeLayout(false);
            control.PerformLayout();
        }

        #region Private helper methods

        /// <summary>
        /// Writes one formula per cell of the user's dateRange, each with StartDate set to that
        /// cell's relative address such as C5, stepping the selection after each write: one row
        /// down when horizontal, one column right otherwise. Stops at the first non-OK result, and
        /// the StartDate change stays on formulaParams afterwards.
        /// </summary>
        private static CellWriteResult WriteDateRange(Boolean horizontal, Range dateRange, TalvelixFormulaParams formulaParams, Window activeWindow, Worksheet activeSheet, bool isDateValue)
        {
            CellWriteResult ret = CellWriteResult.OK;
            // Cells are enumerated row by row, so B2:C3 gives B2, C2, B3, C3.
            foreach (Range cell in dateRange.Cells)     // For each cell in the selected range
            {
                // Get the address
                string currentAddress = AddinHelper.GetRangeAddress(cell, false, false);

                // Create formula with only an update to the StartDate parameter
                formulaParams.StartDate = new TalvelixFormulaParam(currentAddress, false);

                // Write this formula
                ret = WriteToCell(activeWindow.ActiveCell, formulaParams.ToString(), isDateValue);
                if (ret != CellWriteResult.OK)
                {
                    return ret;
                }

                if (horizontal)
                {
                    // Move across one row
                    SelectCell(activeSheet, activeWindow.ActiveCell.Row + 1, activeWindow.ActiveCell.Column);
                }
                else
                {
                    // Move across one column
                    SelectCell(activeSheet, activeWindow.ActiveCell.Row, activeWindow.ActiveCell.Column + 1);
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes RankRangeSize formulas, one per rank starting at the literal Rank value or 0,
        /// each with the modifier renumbered for that rank. Example: Rank 3 and size 4 give ranks 3
        /// to 6 across four cells.
        /// </summary>
        private static CellWriteResult WriteModifierRange(Boolean horizontal, TalvelixFormulaParams formulaParams, Window activeWindow, Worksheet activeSheet, bool isDateValue)
        {
            CellWriteResult ret = CellWriteResult.OK;

            int rank = ((formulaParams.Rank != null) && formulaParams.Rank.IsLiteral ? Convert.ToInt32(formulaParams.Rank.Value) : 0);
            int max = rank + Convert.ToInt32(formulaParams.RankRangeSize.Value);

            for (int i = rank; i < max; i++)
            {
                // A clone of the modifier is put back in the finally, so each iteration starts
                // from the original modifier and formulaParams ends unchanged.
                TalvelixFormulaParam modifier = formulaParams.Modifier.Clone();
                try
                {
                    // No Rank counts as a non-literal one, as in the rank calculation above.
                    formulaParams.Modifier.Value = getUpdatedModifierValue(formulaParams.Modifier.Value, i, formulaParams.Rank != null && formulaParams.Rank.IsLiteral);
                    // Write this formula
                    ret = WriteToCell(activeWindow.ActiveCell, formulaParams.ToString(), isDateValue);
                }
                finally
                {
                    formulaParams.Modifier = modifier;
                }


                if (ret != CellWriteResult.OK)
                {
                    return ret;
                }

                if (horizontal)
                {
                    // Move across one row
                    SelectCell(activeSheet, activeWindow.ActiveCell.Row + 1, activeWindow.ActiveCell.Column);
                }
                else
                {
                    // Move across one column
                    SelectCell(activeSheet, activeWindow.ActiveCell.Row, activeWindow.ActiveCell.Column + 1);
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds every ranked formula first and writes them as one array starting at the active
        /// cell, downwards when horizontal and rightwards otherwise, without moving the selection.
        /// Example: Rank 1 and size 3 with horizontal set give a 3 by 1 array for the active cell
        /// and the two cells below it.
        /// </summary>
        private static CellWriteResult WriteRankedRangeBlock(Boolean horizontal, TalvelixFormulaParams formulaParams, Window activeWindow, Worksheet activeSheet, bool isDateValue)
        {
            // A Rank that is missing or not literal starts the count at 0; RankRangeSize sets how
            // many formulas follow.
            int rank = ((formulaParams.Rank != null) && formulaParams.Rank.IsLiteral ? Convert.ToInt32(formulaParams.Rank.Value) : 0);
            int max = rank + Convert.ToInt32(formulaParams.RankRangeSize.Value);
            String origValue = formulaParams.Identifier.Value;
            Boolean origIsLiteral = formulaParams.Identifier.IsLiteral;

            Range startCell = activeWindow.ActiveCell;
            object[,] arrayData = null;
            if (horizontal)
            {
                // An [n,1] array fills a column and a [1,n] array fills a row, matching the target
                // range's shape.
                arrayData = new Object[max - rank, 1];
            }
            else
            {
                arrayData = new Object[1, max - rank];
            }

            Range specifiedRange;

            for (int i = rank; i < max; i++)
            {
                // Writes rank i into the identifier before the formula text is taken.
                updateRankValue(ref formulaParams, i);

                if (horizontal)
                {
                    arrayData[i - rank, 0] = formulaParams.ToString();
                }
                else
                {
                    arrayData[0, i - rank] = formulaParams.ToString();
                }

                // The identifier is reset after each formula because updateRankValue edits it
                // in place.
                formulaParams.Identifier.Value = origValue;
                formulaParams.Identifier.IsLiteral = origIsLiteral;

            }
            specifiedRange = null;
            // Cells on a range count from its top-left, so Cells[1,1] is the active cell and
            // Cells[n,1] the cell n-1 rows below it.
            Range startRange = startCell.Cells[1, 1] as Range;
            Range endRange = (horizontal ? (Range)startCell.Cells[1 + (max - rank) - 1, 1] : (Range)startCell.Cells[1, 1 + (max - rank) - 1]);

            specifiedRange =
                (Range)activeSheet.Range[startRange, endRange];

            // CountA counts non-empty cells in the target; with OverwriteExisting off, any count
            // above zero blocks the whole block before anything is written.
            double cellCount = ExcelApp.WorksheetFunction.CountA(specifiedRange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            if (Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance() != null)
            {
                if (!Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance().OverwriteExisting)
                {
                    // if existing contains a range - we can't overwrite
                    if (cellCount > 0)
                    {
                        return CellWriteResult.OverwriteBlock;
                    }
                }
            }

            // formulaParams holds the original identifier here, and its text is never a DateTime,
            // so only isDateValue picks the date format.
            string format = getCellFormat(isDateValue, formulaParams.ToString());
            if (!string.IsNullOrEmpty(format))
            {
                specifiedRange.NumberFormat = format;
            }

            // Assigning the array writes all formulas in one call; Excel enters strings that start
            // with = as formulas.
            specifiedRange.Value2 = arrayData;

            return CellWriteResult.OK;
        }

        /// <summary>
        /// Cell-by-cell form of the ranked write: each formula goes through WriteToCell, so the
        /// overwrite check applies per cell, and the selection steps after each one.
        /// </summary>
        private static CellWriteResult WriteRankedRange(Boolean horizontal, TalvelixFormulaParams formulaParams, Window activeWindow, Worksheet activeSheet, bool isDateValue)
        {
            CellWriteResult ret = CellWriteResult.OK;

            int rank = ((formulaParams.Rank != null) && formulaParams.Rank.IsLiteral ? Convert.ToInt32(formulaParams.Rank.Value) : 0);
            int max = rank + Convert.ToInt32(formulaParams.RankRangeSize.Value);
            String origValue = formulaParams.Identifier.Value;
            Boolean origIsLiteral = formulaParams.Identifier.IsLiteral;

            for (int i = rank; i < max; i++)
            {
                updateRankValue(ref formulaParams, i);

                // Write this formula
                ret = WriteToCell(activeWindow.ActiveCell, formulaParams.ToString(), isDateValue);

                if (ret != CellWriteResult.OK)
                {
                    return ret;
                }

                if (horizontal)
                {
                    // Move across one row
                    SelectCell(activeSheet, activeWindow.ActiveCell.Row + 1, activeWindow.ActiveCell.Column);
                }
                else
                {
                    // Move across one column
                    SelectCell(activeSheet, activeWindow.ActiveCell.Row, activeWindow.ActiveCell.Column + 1);
                }

                // Restored after each iteration, so every rank is applied to the original
                // identifier text.
                formulaParams.Identifier.Value = origValue;
                formulaParams.Identifier.IsLiteral = origIsLiteral;
            }

            return ret;
        }



        /// <summary>
        /// Looks the sheet up by name in the hidden workbook and creates it when the lookup fails;
        /// null when there is no hidden workbook.
        /// </summary>
        private static Worksheet GetHiddenSheet(String name)
        {
            try
            {
                ApplySafeUICulture();
                Workbook wb = HiddenWorkbook;
                if (wb != null)
                {
                    Worksheet ret = null;

                    try
                    {
                        // The Worksheets indexer throws for an unknown name, so a missing sheet
                        // lands in the catch and is logged at Debug before being created.
                        ret = (Worksheet)wb.Worksheets[name];
                    }
                    catch (Exception e)
                    {
                        LogMessage(Level.Debug, e.ToString());
                    }

                    if (ret == null)
                    {
                         //create an instance if there is no other one
                        ret = CreateHiddenSheet(name);
                    }

                    return ret;

                }

            }
            finally
            {
                RestoreOriginalUICulture();
            }


            return null;
        }

        /// <summary>
        /// Adds a worksheet to the hidden workbook and gives it the requested name; failures are
        /// shown through RaiseError.
        /// </summary>
        private static Worksheet CreateHiddenSheet(String name)
        {

            ApplySafeUICulture();
            Workbook wb = HiddenWorkbook;
            Sheets sheets = null;
            Worksheet ret = null;
            try
            {
                if (wb != null)
                {
                    sheets = wb.Worksheets;
                    ret = (Worksheet) sheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    ret.Name = name;
                    LogMessage(Level.Debug, "Hidden worksheet created as {0}", name);
                }
            }
            catch (Exception e)
            {
                RaiseError(e);
            }
            finally
            {
                if (sheets != null)
                {
                    // Only the Sheets collection is released; the new worksheet goes back to the
                    // caller.
                    Marshal.ReleaseComObject(sheets);
                    sheets = null;
                }

                RestoreOriginalUICulture();
            }

            return ret;
        }

        #endregion

        #region close handlers

        private static void excel_WorkbookBeforeClose(Workbook closingWb, ref bool Cancel)
        {
        }

        private static void wb_BeforeClose(ref bool Cancel)
        {
            // look for the hidden workbook
            foreach (Workbook wb in ExcelApp.Workbooks)
            {
                if (IsHiddenWorkbook(wb))
                {
                    return;
                }
            }
        }

        #endregion


    }
}
