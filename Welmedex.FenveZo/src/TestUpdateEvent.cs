/*
 * Provides a COM-visible IRTDUpdateEvent whose Disconnect and UpdateNotify do nothing;
 * ConnectionTestHelper creates it by this ProgId and hands it to the RTD server's ServerStart.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace Welmedex.FenveZo
{
    [ComVisible(true)]
    [Guid("DCBAE3A2-9F72-40DA-957F-DB7AAF9B8F78")]
    [ProgId("MSFRTD.UpdateEvent")]
    public class TestUpdateEvent: IRTDUpdateEvent
    {
        public int HeartbeatInterval { get; set; }

        public TestUpdateEvent()
        {
            HeartbeatInterval = -1;
        }

        #region IRTDUpdateEvent Members

        public void Disconnect()
        {
        }

        public void UpdateNotify()
        {
        }

        #endregion
    }
}
