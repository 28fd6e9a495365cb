/*
 * Acts as the Add-in Express module that plugs into Excel and owns a task pane, a command bar
 * button and a ribbon toggle button, all created in InitializeComponent. When Excel loads the
 * add-in, the initialize handler loads the config, logging, preferences, field config and the
 * shared app config path. The startup-complete handler then removes stale registry keys, registers
 * the UDF loader that matches the host bitness, and hooks Application.Idle to keep both buttons in
 * step with the pane. Sheet events pass single-cell formula selections and search-sheet
 * recalculations to the ActionPane of the active window, which TaskPane looks up each time it is
 * read. Every lifecycle handler returns early in batch mode.
 */
using AddinExpress.MSO;
using AddinExpress.XL;
using NSpring.Logging;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixComAddin.Controls;
using Sollavo.TalvelixApiCommon;
using Sollavo.Util;
using Sollavo.Util.Serialization;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace Sollavo.TalvelixComAddin
{
    [ProgId("_SelvaLor.AddinModule")]
    [Guid("C7BC93F9-6FDC-435E-BB96-D67E4556FE2F")]
    [ComSourceInterfaces(typeof(IAddInModuleEvents))]
    public class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Raised only through OnPanelVisibleChanged, always with a null sender.
        /// </summary>
        public event AddinEventHandler PanelVisibleChanged;

        private AddinExpress.XL.ADXExcelTaskPanesManager adxExcelTaskPanesManager1;
        private ADXExcelAppEvents adxExcelEvents;
        private AddinExpress.MSO.ADXCommandBar adxCommandBar1;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarButton1;
        internal System.Windows.Forms.ImageList imgRibbon;
        public AddinExpress.XL.ADXExcelTaskPanesCollectionItem adxExcelTaskPanesCollectionItem1;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonTab1;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton1;
        internal System.Windows.Forms.ImageList imgCommandBar;
        /// <summary>
        /// Startup complete picks one of these two names by host bitness and resolves it against
        /// AddinHelper.AppPath.
        /// </summary>
        private const string UDF_COMPONENT_NAME = "adxloader.dll";
        private const string UDF_COMPONENT_NAME_64 = "adxloader64.dll";
        private IContainer components;
        /// <summary>
        /// InitializeComponent creates the command bar and the ribbon tab hidden; they become
        /// visible only outside integration mode.
        /// </summary>
        public AddinModule()
        {
            Application.EnableVisualStyles();
            InitializeComponent();

            if (!RtdLocalConfig.Instance.IsIntegrationMode)
            {
                adxCommandBar1.Visible = true;
                adxRibbonTab1.Visible = true;
            }
        }

        /// <summary>
        /// Designer-style setup. TaskPaneClassName must name the ActionPane type, because the pane
        /// is created from that string. SheetCalculate is deliberately left unwired here and is
        /// attached through InitialiseSearchResultsHandler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.adxExcelTaskPanesManager1 = new AddinExpress.XL.ADXExcelTaskPanesManager(this.components);
            this.adxExcelTaskPanesCollectionItem1 = new AddinExpress.XL.ADXExcelTaskPanesCollectionItem(this.components);
            this.adxExcelEvents = new AddinExpress.MSO.ADXExcelAppEvents(this.components);
            this.adxCommandBar1 = new AddinExpress.MSO.ADXCommandBar(this.components);
            this.adxCommandBarButton1 = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.imgCommandBar = new System.Windows.Forms.ImageList(this.components);
            this.imgRibbon = new System.Windows.Forms.ImageList(this.components);
            this.adxRibbonTab1 = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonButton1 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            // 
            // adxExcelTaskPanesManager1
            //
            this.adxExcelTaskPanesManager1.Items.Add(this.adxExcelTaskPanesCollectionItem1);
            this.adxExcelTaskPanesManager1.SetOwner(this);
            //
            // adxExcelTaskPanesCollectionItem1
            //
            this.adxExcelTaskPanesCollectionItem1.AllowedDropPositions = ((AddinExpress.XL.ADXExcelAllowedDropPositions)((AddinExpress.XL.ADXExcelAllowedDropPositions.adxExcelDockRight
                | AddinExpress.XL.ADXExcelAllowedDropPositions.adxExcelDockBottom)));
            this.adxExcelTaskPanesCollectionItem1.AlwaysShowHeader = true;
            this.adxExcelTaskPanesCollectionItem1.CloseButton = true;
            this.adxExcelTaskPanesCollectionItem1.IsDragDropAllowed = true;
            this.adxExcelTaskPanesCollectionItem1.IsHiddenStateAllowed = false;
            this.adxExcelTaskPanesCollectionItem1.Position = AddinExpress.XL.ADXExcelTaskPanePosition.adxExcelPositionBottom;
            this.adxExcelTaskPanesCollectionItem1.TaskPaneClassName = "Sollavo.TalvelixComAddin.Controls.ActionPane";

            // 
            // adxExcelEvents
            //
            this.adxExcelEvents.SheetSelectionChange += new AddinExpress.MSO.ADXExcelSheet_EventHandler(this.adxExcelEvents_SheetSelectionChange);
            this.adxExcelEvents.WorkbookBeforeClose += new AddinExpress.MSO.ADXHostBeforeAction_EventHandler(this.adxExcelEvents_WorkbookBeforeClose);
            //
            // adxCommandBar1
            //
            this.adxCommandBar1.CommandBarName = "GARRALIN Caldera Toolkit";
            this.adxCommandBar1.CommandBarTag = "c43646d4-b173-4552-9447-030185437de5";
            this.adxCommandBar1.Controls.Add(this.adxCommandBarButton1);
            this.adxCommandBar1.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.adxCommandBar1.UpdateCounter = 15;
            this.adxCommandBar1.Visible = false;
            //
            // adxCommandBarButton1
            //
            this.adxCommandBarButton1.BeginGroup = true;
            this.adxCommandBarButton1.Caption = "Show/hide the Caldera Toolkit panel";
            this.adxCommandBarButton1.ControlTag = "290612ac-75ef-4a58-89e3-7932c2012608";
            this.adxCommandBarButton1.Image = 0;
            this.adxCommandBarButton1.ImageList = this.imgCommandBar;
            this.adxCommandBarButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.adxCommandBarButton1.Style = AddinExpress.MSO.ADXMsoButtonStyle.msoButtonIcon;
            this.adxCommandBarButton1.TooltipText = "Show/hide the Caldera Toolkit panel";
            this.adxCommandBarButton1.UpdateCounter = 27;
            this.adxCommandBarButton1.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButton1_Click);
            //
            // imgCommandBar
            //
            this.imgCommandBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgCommandBar.ImageStream")));
            this.imgCommandBar.TransparentColor = System.Drawing.Color.Transparent;
            this.imgCommandBar.Images.SetKeyName(0, "library.png");
            //
            // imgRibbon
            //
            this.imgRibbon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgRibbon.ImageStream")));
            this.imgRibbon.TransparentColor = System.Drawing.Color.Transparent;
            this.imgRibbon.Images.SetKeyName(0, "library.png");
            //
            // adxRibbonTab1
            //
            this.adxRibbonTab1.Caption = "GARRALIN Caldera Toolkit";
            this.adxRibbonTab1.Controls.Add(this.adxRibbonGroup1);
            this.adxRibbonTab1.Id = "adxRibbonTab_7fdbdbf9514d4a0dbc5e713af02a0a07";
            this.adxRibbonTab1.Ribbons = AddinExpress.MSO.ADXRibbons.adxOfficeRibbonExcelWorkbook;
            this.adxRibbonTab1.Visible = false;
            //
            // adxRibbonGroup1
            //
            this.adxRibbonGroup1.Caption = "Toolkit";
            this.adxRibbonGroup1.Controls.Add(this.adxRibbonButton1);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_67f377efaa6a47c3879ed83c890198b4";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.adxOfficeRibbonExcelWorkbook;
            //
            // adxRibbonButton1
            //
            this.adxRibbonButton1.Caption = "Show Panel";
            this.adxRibbonButton1.Id = "adxRibbonButton_6744f42aaf6e46e59b3ed99a25ee25ea";
            this.adxRibbonButton1.Image = 0;
            this.adxRibbonButton1.ImageList = this.imgRibbon;
            this.adxRibbonButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton1.Ribbons = AddinExpress.MSO.ADXRibbons.adxOfficeRibbonExcelWorkbook;
            this.adxRibbonButton1.Size = AddinExpress.MSO.ADXRibbonXControlSize.adxRibbonXControlSizeLarge;
            this.adxRibbonButton1.SuperTip = "Show/hide the GARRALIN Caldera Toolkit panel";
            this.adxRibbonButton1.ToggleButton = true;
            this.adxRibbonButton1.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonButton1_OnClick);
            //
            // AddinModule
            //
            this.AddinName = "SelvaLor";
            this.RegisterForAllUsers = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinFinalize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinFinalize);
        }

        /// <summary>
        /// Creates the container lazily when it is asked for before InitializeComponent has set it.
        /// </summary>
        public override IContainer GetContainer()
        {

            if (this.components == null)
            {
                this.components = new Container();
            }

            return this.components;
        }



        /// <summary>
        /// COM registration and unregistration are delegated entirely to Add-in Express.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }
        /// <summary>
        /// Null when the host is not an Excel application object; isInBatchMode treats that case as
        /// batch.
        /// </summary>
        public Excel._Application ExcelApp
        {
            get { return this.HostApplication as Excel._Application; }

        }

        /// <summary>
        /// Each call adds one more subscription, so it should be paired with one
        /// FinaliseSearchResultsHandler call.
        /// </summary>
        public void InitialiseSearchResultsHandler()
        {
            try
            {
                AddinHelper.LogMessage(Level.Debug, "Search results handler connected");
                adxExcelEvents.SheetCalculate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxExcelEvents_SheetCalculate);
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        public void FinaliseSearchResultsHandler()
        {
            try
            {
                AddinHelper.LogMessage(Level.Debug, "Search results handler disconnected");
                // Removal works with a fresh delegate because delegate equality compares the
                // target and the method, not the instance.
                adxExcelEvents.SheetCalculate -= new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxExcelEvents_SheetCalculate);
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        public void OnPanelVisibleChanged()
        {
            if (PanelVisibleChanged != null)
                PanelVisibleChanged(null, new EventArgs());
        }

        #region Event Handlers

        private void adxCommandBarButton1_Click(object sender)
        {
            togglePanelVisibility();
        }

        /// <summary>
        /// Only a single-cell selection is considered. Its formula must start with "=dx" (ignoring
        /// case) but not with "=dxif", "=dxlog" or "=dxref". For example, =DXABC(1) reaches the
        /// pane but =dxlog(2) does not. Any exception ends the handler silently, and the finally
        /// block still restores the UI culture.
        /// </summary>
        private void adxExcelEvents_SheetSelectionChange(object sender, object sheet, object range)
        {
            try
            {
                AddinHelper.ApplySafeUICulture();
                Excel.Range rng = range as Excel.Range;

                if (TaskPane != null && rng != null && rng.Rows.Count == 1 && rng.Columns.Count == 1)
                {
                    string formula = rng.Formula as string;

                    if (!string.IsNullOrEmpty(formula)
                        && formula.StartsWith("=dx", StringComparison.InvariantCultureIgnoreCase)
                        && !formula.StartsWith("=dxif", StringComparison.InvariantCultureIgnoreCase)
                        && !formula.StartsWith("=dxlog", StringComparison.InvariantCultureIgnoreCase)
                        && !formula.StartsWith("=dxref", StringComparison.InvariantCultureIgnoreCase))
                    {
                        TaskPane.HandleSelectionChange(formula);
                    }
                }
            }
            catch
            {
                return;
            }
            finally
            {
                AddinHelper.RestoreOriginalUICulture();
            }

        }

        /// <summary>
        /// Each step has its own try block, so one failure does not stop the later steps. A failed
        /// config load leaves Instance with its defaults, and Preferences then receives that
        /// instance's MailServer.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            if (isInBatchMode())
            {
                return;
            }
            try
            {
                AddinConfig.init();
            }
            catch
            {
            }
            AddinHelper.InitialiseLogging();
            try
            {
                Preferences.initConfig(AddinConfig.Instance.MailServer);
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
            try
            {
                FieldConfig.initConfigFromLocal("GARRALIN Caldera Toolkit");
            }
            catch(Exception ex)
            {
                AddinHelper.LogError(ex);
            }
			try
            {
                AddinHelper.LogMessage(Level.Info,
                    string.Format("Loading the shared app config file: {0}", ClientInfo.ConfigName));
                // Changes the path the AppDomain reports as its configuration file to the shared
                // client config.
                AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", ClientInfo.ConfigName);
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }

        }

        /// <summary>
        /// Keeps both buttons in step with the pane on every idle tick. This also covers visibility
        /// changes made outside togglePanelVisibility, such as the pane's close button. It is
        /// skipped in integration mode, where the buttons stay hidden.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            if (!RtdLocalConfig.Instance.IsIntegrationMode)
            {
                try
                {
                    if (TaskPane != null && TaskPane.Visible)
                    {
                        adxCommandBarButton1.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonDown;
                        adxRibbonButton1.Pressed = true;
                    }
                    else
                    {
                        adxCommandBarButton1.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonUp;
                        adxRibbonButton1.Pressed = false;
                    }
                }
                catch
                {
                // application is probably in cell edit mode which disables all command bar buttons
                // so ignore the error
                }
            }
        }

        private void adxRibbonButton1_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            togglePanelVisibility();
        }


        /// <summary>
        /// Skips the same batch-mode case as initialize. Preferences are saved only when an
        /// instance was created.
        /// </summary>
        private void AddinModule_AddinFinalize(object sender, EventArgs e)
        {
            if (isInBatchMode())
            {
                return;
            }
            AddinHelper.FinaliseLogging();

            try
            {
                
                if (Preferences.getInstance() != null)
                {
                    Preferences.getInstance().saveConfig();
                }
            }
            catch (Exception ex)
			{
                AddinHelper.LogError(ex);
            }
        }

        /// <summary>
        /// A hidden workbook is marked Saved so Excel closes it without a save prompt. The finally
        /// block releases the workbook COM reference and restores the UI culture whichever path was
        /// taken.
        /// </summary>
        private void adxExcelEvents_WorkbookBeforeClose(object sender, ADXHostBeforeActionEventArgs e)
        {
            Excel.Workbook wb = null;

            try
            {
                AddinHelper.ApplySafeUICulture();
                wb = (Excel.Workbook)e.HostObject;

                if (AddinHelper.IsHiddenWorkbook(wb))
                {
                    // Indicate to the user the file hasn't changed and doesn't need saving
                    wb.Saved = true;
                }

                // in Excel 2003 the visible property of a workbook 
                // doesn't change from false to true when the hidden
                // workbook is saved
                else if (ExcelApp.Workbooks.Count == 2)
                {
                    Excel.Workbook dxWb = null;
                    foreach (Excel.Workbook item in ExcelApp.Workbooks)
                    {
                        if (AddinHelper.IsHiddenWorkbook(item))
                        {
                            dxWb = item;
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
            finally
            {
                if (wb != null)
                {
                    Marshal.ReleaseComObject(wb);
                }
                wb = null;
                AddinHelper.RestoreOriginalUICulture();
            }
        }

        /// <summary>
        /// Reacts only when the recalculated sheet equals AddinHelper.SearchSheet; recalculations
        /// of other sheets are ignored.
        /// </summary>
        private void adxExcelEvents_SheetCalculate(object sender, object hostObj)
        {
            if (hostObj != null && ((Excel.Worksheet)hostObj).Equals(AddinHelper.SearchSheet))
            {
                TaskPane.HandleSearchResultsChanged();
            }
        }

        /// <summary>
        /// Does nothing in batch mode. Each registry deletion is tried separately, so a missing key
        /// does not stop the other deletion or the XLL registration.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            if (isInBatchMode())
            {
                return;
            }
            try
            {
                // clean up any hive keys since AddinExpress doesn't check Excel version in subkeys
                string hostCodeName = "Excel";

                var progIdAttribute = TypeDescriptor.GetAttributes(GetType())[typeof(ProgIdAttribute)] as ProgIdAttribute;
                if (progIdAttribute != null)
                {
                    // The doubled braces survive interpolation as {0} and {1} for the
                    // string.Format calls. With this ProgId and "CommandBars", the result is
                    // Software\Microsoft\Office\Excel\Addins\_SelvaLor.AddinModule\CommandBars
                    // under HKCU.
                    string key = $"Software\\Microsoft\\Office\\{{0}}\\Addins\\{progIdAttribute.Value}\\{{1}}";

                    try
                    {
                        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(string.Format(key, hostCodeName, "CommandBars"));
                    }
                    catch
                    {
                        // ignore failure if it's not there
                    }
                    try
                    {
                        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(string.Format(key, hostCodeName, "Controls"));
                    }
                    catch
                    {
                        // ignore failure if it's not there
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }


            string appPath = AddinHelper.AppPath;
            // On a 64-bit host adxloader64.dll is used; on any other bitness value, adxloader.dll
            // is used.
            string xllName = null;
            // Check 32 or 64 bits which UDF we need
            if (HostBitness == AddinExpress.MSO.ADXHostBitness.ohb64bits)
            {
                xllName = Path.Combine(appPath, UDF_COMPONENT_NAME_64);
                AddinHelper.LogMessage(Level.Info, "64 bit Office detected");
            }
            else
            {
                xllName = Path.Combine(appPath, UDF_COMPONENT_NAME);
                AddinHelper.LogMessage(Level.Info, "32 bit Office detected");
            }

            try
            {
                // By calling RegisterXll we will make sure that the functions are registered
                // If we don't do that the functions will only be registered as soon as the
                // query functionality is activated via the menu.
                ExcelApp.RegisterXLL(xllName);
                AddinHelper.LogMessage(Level.Debug, "Toolkit XLL registered in Excel");
            }
            catch (Exception ex)
            {
                // Registration failures go through RaiseError rather than LogError.
                AddinHelper.RaiseError(ex);
            }


            // Hooked last, so button syncing starts only after startup work is done.
            Application.Idle += new EventHandler(Application_Idle);
        }

        #endregion

        #region Properties

        /// <summary>
        /// With more than one pane instance, it returns the one whose HostWindowHwnd equals the
        /// active window handle; otherwise it falls back to TaskPaneInstance. Any exception yields
        /// null, so every caller must handle a null pane.
        /// </summary>
        private ActionPane TaskPane
        {
            get
            {
                try
                {
                    IntPtr activeWindowHwnd = getActiveWindowHwnd();
                    ActionPane pane = null;

                    if (adxExcelTaskPanesCollectionItem1.TaskPaneInstances.Count > 1)
                    {
                        foreach (object taskPaneObj in adxExcelTaskPanesCollectionItem1.TaskPaneInstances)
                        {
                            ActionPane ourPane = taskPaneObj as ActionPane;

                            // Assume a pane instance will only ever appear once,
                            // as we're using the hostwindow handles as the key.
                            if (ourPane != null && object.Equals(activeWindowHwnd, ourPane.HostWindowHwnd))
                            {
                                pane = ourPane;
                                break;
                            }
                        }
                    }

                    if (pane == null)
                    {
                        pane = adxExcelTaskPanesCollectionItem1.TaskPaneInstance as ActionPane;
                    }

                    return pane;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Example: major version 12 gives true, and 14 or 16 gives false.
        /// </summary>
        private bool olderThanExcel2010()
        {
            return !(HostMajorVersion >= 14);
        }

        /// <summary>
        /// Batch means there is no Excel application, or Excel is invisible and older than version
        /// 14. An invisible Excel 2016 is therefore not treated as batch.
        /// </summary>
        private bool isInBatchMode()
        {
            return (ExcelApp == null || (!ExcelApp.Visible && olderThanExcel2010()));
        }

        #endregion

        #region various methods
        /// <summary>
        /// The preference is stored only when ShowPanel confirms the change and integration mode is
        /// off. It reads the pane's actual Visible value rather than the requested one.
        /// </summary>
        private void togglePanelVisibility()
        {
            bool visible = this.PanelVisible;
            if (ShowPanel(!visible))
            {
                if (Preferences.getInstance() != null && !RtdLocalConfig.Instance.IsIntegrationMode)
                {
                    Preferences.getInstance().PaneVisible = this.TaskPane.Visible;
                }
            }
            
        }

        /// <summary>
        /// Returns IntPtr.Zero when there is no application or no active window, or when the handle
        /// is not positive. The handle comes from a late-bound read of the Application object's
        /// Hwnd property. The window COM reference is released afterwards.
        /// </summary>
        private IntPtr getActiveWindowHwnd()
        {
            IntPtr hwnd = System.IntPtr.Zero;
            Excel._Application excelApp = ExcelApp.Application;

            if (excelApp != null)
            {
                Excel.Window activeWin = excelApp.ActiveWindow;

                if (activeWin != null)
                {
                    int hwndInt = (int)excelApp.GetType().InvokeMember("Hwnd", System.Reflection.BindingFlags.GetProperty, null,
                                        excelApp, null);
                    if (hwndInt > 0)
                    {
                        hwnd = new IntPtr(hwndInt);
                    }

                    Marshal.ReleaseComObject(activeWin);
                }
            }

            return hwnd;
        }
        /// <summary>
        /// Each TaskPane read repeats the active-window lookup, so this property looks the pane up
        /// twice.
        /// </summary>
        public bool PanelVisible
        {
            get { return (TaskPane != null && TaskPane.Visible); }
        }

        /// <summary>
        /// Returns true only when a pane exists and reports the requested visibility after the set;
        /// it returns false with no pane or after a logged exception. Only the command bar button
        /// is updated here; the ribbon button follows on the next Application_Idle.
        /// </summary>
        public bool ShowPanel(bool visible)
        {
            bool panelVisibilityChanged = false;
            try
            {
                ActionPane tp = TaskPane;
                if (tp != null)
                {
                    TaskPane.Visible = visible;
                    
                    panelVisibilityChanged = (tp.Visible == visible);

                    if (TaskPane.Visible)
                    {
                        adxCommandBarButton1.State = ADXMsoButtonState.msoButtonDown;
                    }
                    else
                    {
                        adxCommandBarButton1.State = ADXMsoButtonState.msoButtonUp;
                    }

                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
            return panelVisibilityChanged;
        }
        #endregion
    }
}
