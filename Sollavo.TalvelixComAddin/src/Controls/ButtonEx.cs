using System.Windows.Forms;

namespace Sollavo.TalvelixComAddin.Controls
{
    /// <summary>
    /// The pane's push button.
    /// </summary>
    public class ButtonEx : Button
    {
    }
}
