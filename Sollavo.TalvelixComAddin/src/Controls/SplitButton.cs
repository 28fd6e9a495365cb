/*
 * Setting ShowSplit widens the right padding so the caption stays clear of the arrow strip;
 * OnPaint draws a separator and a down arrow in that strip, and OnMouseDown decides from where the
 * button was pressed whether the arrow was hit. A press on the arrow opens the menu and sets
 * m_splitClicked, which the next OnClick reads to drop that click and then clears.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Sollavo.TalvelixComAddin.Controls
{
    /// <summary>
    /// A button with a drop-down part: when ShowSplit is on, an arrow at its right edge opens
    /// SplitMenuStrip below the button; a click elsewhere is an ordinary click.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SPLIT_WIDTH = 18;
        private bool m_showSplit;
        private bool m_splitClicked;

        public ContextMenuStrip SplitMenuStrip { get; set; }

        public bool ShowSplit
        {
            get { return m_showSplit; }
            set
            {
                if (m_showSplit != value)
                {
                    m_showSplit = value;
                    // Only the right padding changes, to SPLIT_WIDTH or back to 0; the other three
                    // sides keep their current values.
                    Padding = new Padding(Padding.Left, Padding.Top, value ? SPLIT_WIDTH : 0, Padding.Bottom);
                    Invalidate();
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // For a button 100 wide, a left press at X 82 or more hits the arrow; there is no
            // split hit without a menu.
            m_splitClicked = m_showSplit && SplitMenuStrip != null && e.Button == MouseButtons.Left && e.X >= Width - SPLIT_WIDTH;
            if (m_splitClicked)
            {
                // The point is relative to the button, so the menu opens at its bottom-left
                // corner.
                SplitMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void OnClick(System.EventArgs e)
        {
            if (!m_splitClicked)
            {
                base.OnClick(e);
            }
            // Cleared on every click, so the next ordinary press clicks normally.
            m_splitClicked = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_showSplit)
            {
                int x = Width - SPLIT_WIDTH;
                using (Pen pen = new Pen(Enabled ? SystemColors.ControlDark : SystemColors.GrayText))
                {
                    e.Graphics.DrawLine(pen, x, 4, x, Height - 5);
                }
                // With Width 100 and Height 24, x is 82, the centre is (91, 12), and the arrow's
                // corners are (87, 10), (95, 10) and (91, 14).
                int cx = x + SPLIT_WIDTH / 2, cy = Height / 2;
                e.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText,
                    new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) });
            }
        }
    }
}
