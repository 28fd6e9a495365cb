using System.Windows.Forms;

namespace Sollavo.TalvelixComAddin.Controls
{
    /// <summary>
    /// A node of the field tree: Property holds the item it stands for (a data definition, a
    /// property group or an ApiProperty) and FieldName the full field name of a field node.
    /// </summary>
    public class TreeNodeEx : TreeNode
    {
        public TreeNodeEx(string text)
            : base(text)
        {
        }

        public object Property { get; set; }

        public string FieldName { get; set; }
    }
}
