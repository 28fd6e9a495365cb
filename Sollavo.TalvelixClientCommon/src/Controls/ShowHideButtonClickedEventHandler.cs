using System;

namespace Sollavo.TalvelixClientCommon.Controls
{
    /// <summary>
    /// Raised by CollapsiblePanel after its show/hide button has collapsed or expanded it.
    /// </summary>
    public delegate void ShowHideButtonClickedEventHandler(object sender, EventArgs e);
}
