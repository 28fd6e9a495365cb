/*
 * Types the add-in's worksheet functions into cells of a live Excel started with the add-in. The
 * cells are read at once for the PENDING marker and then polled until RTD delivers their values.
 * Each test builds a fresh preferences folder and stored credentials before Excel starts. The
 * three tests cover the data functions, the command functions and their dialogs, and the If
 * functions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using Sollavo.TalvelixComAddin;
using Sollavo.TalvelixRtdServer;
using SollavoTalvelix.Tests.ClientCommon;
using SollavoTalvelix.Tests.Rtd;
using Xunit;

namespace SollavoTalvelix.Tests.Xll
{
    /// <summary>
    /// The add-in's worksheet functions (Sollavo.TalvelixComAddin's XLLModule) typed into cells of the Excel stand-in,
    /// which has started the add-in and so registered its XLL; the data functions go through RTD
    /// to the RTD server (Sollavo.TalvelixRtdServer) and the API stand-in (RtdTestServer). Each test first asks for the
    /// user name, which starts the RTD server and logs in, as a user logs in before asking for data.
    /// </summary>
    [Collection("Rtd")]
    public class WorksheetFunctionTests
    {
        const string PENDING = "#DX: PENDING#";
        const string NON_DATA = "#DX: NON-DATA METHOD#";

        public WorksheetFunctionTests(RtdTestServer api)
        {
            PreferencesTests.UseNewPreferencesFolder();
            var registry = new RegistryHelper();
            registry.UserName = "analyst";
            registry.PasswordHash = api.Server.NewClient().validate("analyst", "Harbour-42");
        }

        /// <summary>Excel (its RTD updates on the thread pool) with the add-in started in it.</summary>
        sealed class Excel : IDisposable
        {
            public readonly Application App;
            public readonly Worksheet Sheet;
            readonly AddinModule m_addin = new AddinModule();

            public Excel()
            {
                // The test's synchronization context is cleared only while the Application is
                // created. The finally block restores it even if creation throws.
                SynchronizationContext context = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(null);
                try { App = new Application(); }
                finally { SynchronizationContext.SetSynchronizationContext(context); }
                // OnConnection and OnStartupComplete start the add-in inside this Excel before any
                // workbook or formula exists.
                m_addin.OnConnection(App);
                m_addin.OnStartupComplete();
                App.Workbooks.Add(Type.Missing);
                Sheet = (Worksheet)App.ActiveSheet;
                // The user name comes back at once rather than as PENDING, so later data cells can
                // assume a logged-in session.
                Assert.Equal("analyst", Enter("Z1", "=dxsi(\"UserName\")"));
            }

            public object Enter(string cell, string formula)
            {
                // Value2 is read right after the formula is set, so a data function still waiting
                // on RTD yields PENDING here.
                Sheet.Range[cell, Type.Missing].Formula = formula;
                return this[cell];
            }

            public object this[string cell]
            {
                get { return Sheet.Range[cell, Type.Missing].Value2; }
            }

            /// <summary>Waits until no cell of these shows PENDING any more.</summary>
            public void Settle(params string[] cells)
            {
                // Settle polls with RtdTestServer.Until until none of the listed cells shows
                // PENDING, and it fails the test if that never happens. Cells whose values never
                // pass through RTD can be left out.
                Assert.True(RtdTestServer.Until(() => cells.All(c => !PENDING.Equals(this[c]))));
            }

            public void Dispose()
            {
                // Excel quits before the add-in's OnDisconnection runs.
                App.Quit();
                m_addin.OnDisconnection();
            }
        }

        [Fact]
        public void Data_functions_show_pending_then_their_values()
        {
            var cells = new[]
            {
                new { Formula = "=dxg(\"HRBF\",\"Price\")", Value = (object)(4.18 / 0.7880) },
                new { Formula = "=dxim(\"B7HRBF4\",\"Holding\")", Value = (object)0.0168 },
                new { Formula = "=dxc(\"HRBF\",\"Position\")", Value = (object)52000.0 },
                new { Formula = "=dxcv(\"US66503N1028\",\"PositionChange\")", Value = (object)2000.0 },
                new { Formula = "=dxp(\"NWMT\",\"SharesOutstanding\")", Value = (object)1150000000.0 },
                new { Formula = "=dxap(\"ACC-1001\",\"Return\")", Value = (object)(-0.0017) },
                new { Formula = "=dxi(\"HRBF\",\"LastPrice\")", Value = (object)(4.21 / 0.7880) },
                new { Formula = "=dxpn(\"NWMT\",\"PendingVolume\")", Value = (object)150000.0 },
                new { Formula = "=dxd(\"HRBF\",\"Volume\",\"2024-03-01\",,,\"GroupData\")", Value = (object)1250000.0 },
                new { Formula = "=dxx(\"EUR\")", Value = (object)0.9205 },
                new { Formula = "=dx(\"ALPC\",\"GroupData.Instrument.InstrumentName\")", Value = (object)"Alpine Chemie AG" },
                new { Formula = "=dxg(\"NOSUCH\",\"Price\")", Value = (object)"#DX: NOT FOUND#" },
            };
            using (new Dialogs())
            using (var excel = new Excel())
            {
                // The formulas go into A1 to A12 in order, so addresses[i] always pairs with
                // cells[i].
                string[] addresses = cells.Select((c, i) => "A" + (i + 1)).ToArray();
                for (int i = 0; i < cells.Length; i++)
                    Assert.Equal(PENDING, excel.Enter(addresses[i], cells[i].Formula));
                excel.Settle(addresses);
                for (int i = 0; i < cells.Length; i++)
                {
                    // Doubles are compared to six decimal places, and the rest, such as strings
                    // and "#DX: NOT FOUND#", must match exactly.
                    if (cells[i].Value is double)
                        Assert.Equal((double)cells[i].Value, (double)excel[addresses[i]], 6);
                    else
                        Assert.Equal(cells[i].Value, excel[addresses[i]]);
                }
            }
        }

        [Fact]
        public void Login_logout_and_refresh_functions_do_their_commands()
        {
            using (var dialogs = new Dialogs())
            using (var excel = new Excel())
            {
                // Command functions evaluate to the NON-DATA marker, and their effect is checked
                // through the messages the dialogs collect.
                Assert.Equal(NON_DATA, excel.App.Evaluate("=dxlogin()"));
                Assert.Equal(new[] { "You are currently logged in." }, dialogs.Messages);

                excel.Enter("A1", "=dxg(\"ALPC\",\"Volume\",\"2024-03-04\")");
                excel.Settle("A1");
                DateTime refreshed = DateTime.Now;
                Assert.Equal(NON_DATA, excel.App.Evaluate("=dxrefresh()"));
                // The wait looks only at log lines written after the refresh began, so an earlier
                // batch cannot satisfy it.
                Assert.True(RtdTestServer.Until(() => RtdTestServer.LogSince(refreshed).Any(line => line.EndsWith("BATCH QUERY: 1 topics"))));
                Assert.Equal(610000.0, excel["A1"]);

                Assert.Equal(NON_DATA, excel.App.Evaluate("=dxlogout()"));
                // Messages accumulate across the test, so Skip(1) passes over the first login's
                // message and Skip(3) over everything before the second login.
                Assert.Equal(new[] { "Are you sure you wish to log out?", "You have been successfully logged out." }, dialogs.Messages.Skip(1));
                Assert.Equal("#DX: OFFLINE MODE#", excel.App.Evaluate("=dxsi(\"ClientType\")"));

                Assert.Equal(NON_DATA, excel.App.Evaluate("=dxlogin()"));
                Assert.Equal(new[] { "Credentials: GARRALIN Caldera Toolkit", "You have been successfully logged in." }, dialogs.Messages.Skip(3));
                Assert.Equal("ASSETMANAGER", excel.App.Evaluate("=dxsi(\"ClientType\")"));
            }
        }

        [Fact]
        public void If_functions_tell_dx_messages_and_errors_from_values()
        {
            using (new Dialogs())
            using (var excel = new Excel())
            {
                excel.Enter("A1", "=dxg(\"NOSUCH\",\"Price\")");
                excel.Enter("A2", "=dxg(\"HRBF\",\"Price\",\"2024-03-02\")");
                excel.Enter("A3", "=dxg(\"HRBF\",\"Volume\")");
                // A4 holds a plain Excel error rather than a dx function, so it is left out of
                // Settle.
                excel.Enter("A4", "=1/0");
                excel.Settle("A1", "A2", "A3");
                Assert.Equal("#DX: NO DATA#", excel["A2"]);

                // dxIfError replaces both a dx message such as NOT FOUND and a real Excel error,
                // yet passes a value through.
                Assert.Equal("none", excel.Enter("B1", "=dxIfError(A1,\"none\")"));
                Assert.Equal("none", excel.Enter("B4", "=dxIfError(A4,\"none\")"));
                Assert.Equal(980000.0, excel.Enter("B3", "=dxIfError(A3,\"none\")"));

                // dxIfNoData replaces only NO DATA, so NOT FOUND in A1 shows through unchanged.
                Assert.Equal("#DX: NOT FOUND#", excel.Enter("C1", "=dxIfNoData(A1,0)"));
                Assert.Equal(0.0, excel.Enter("C2", "=dxIfNoData(A2,0)"));
                Assert.Equal(980000.0, excel.Enter("C3", "=dxIfNoData(A3,0)"));

                Assert.Equal("message", excel.Enter("D2", "=dxIfMessage(A2,\"message\")"));
                Assert.Equal(980000.0, excel.Enter("D3", "=dxIfMessage(A3,\"message\")"));
                // dxIfMessage replaces dx messages only. The division error in A4 comes back as
                // A4's own value.
                Assert.Equal(excel["A4"], excel.Enter("D4", "=dxIfMessage(A4,\"message\")"));
            }
        }
    }
}
