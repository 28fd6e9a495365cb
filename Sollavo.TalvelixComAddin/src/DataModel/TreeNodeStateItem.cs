namespace Sollavo.TalvelixComAddin.DataModel
{
    /// <summary>
    /// The saved state of one tree node: expanded, checked and selected.
    /// </summary>
    public class TreeNodeStateItem
    {
        public TreeNodeStateItem(bool expanded, bool isChecked, bool isSelected)
        {
            Expanded = expanded;
            Checked = isChecked;
            IsSelected = isSelected;
        }

        public bool Expanded { get; private set; }

        public bool Checked { get; private set; }

        public bool IsSelected { get; private set; }
    }
}
