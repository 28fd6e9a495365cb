/*
 * Captures the expanded, checked and selected state of every node in a WinForms tree and reapplies
 * it later, keying each node by the hash code of its FullPath. SaveViewState walks the whole tree
 * depth-first through SaveSubtreeNodeStates, overwriting any entry already stored under the same
 * key. LoadViewState starts at the given collection and descends through the mutual recursion of
 * LoadStateItem and LoadSubtreeNodeStates, going only into nodes that have a saved entry. It
 * records the selected node for the caller to read afterwards.
 */
using System.Windows.Forms;
using System.Collections.Generic;

namespace Sollavo.TalvelixComAddin.DataModel
{
	/// <summary>
	/// This class contains a persistence version of the TreeNode
	/// For each node in the tree, a TreeNodeStateItem object is created and stored
	/// in the TreeViewState class structure
	/// It is retrieved and processed in this helper class to save and restore
	/// the open, checked and selected states in the tree
	/// </summary>
    public class TreeViewState : Dictionary<int, TreeNodeStateItem>
    {
        /// <summary>
        /// Stays null until LoadViewState meets a saved item marked selected; when several are
        /// marked, the last one visited in depth-first order wins.
        /// </summary>
        private TreeNode m_selectedNode = null;

        public TreeViewState()
        {
        }

        public TreeNode SelectedNode
        {
            get { return m_selectedNode; }
        }


        public void SaveViewState(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                StoreNodeItem(node);
                SaveSubtreeNodeStates(node);
            }
        }

        private void StoreNodeItem(TreeNode node)
        {
            // Only leaf nodes keep their checked flag. A node with children is stored as
            // unchecked, so loading sets a checked parent back to unchecked.
            bool isChecked = node.Nodes.Count == 0 && node.Checked;
            TreeNodeStateItem item = new TreeNodeStateItem(node.IsExpanded, isChecked, node.IsSelected);
            // Re-saving a node with the same path replaces its earlier entry instead of adding a
            // duplicate key.
            if (ContainsKey(node.FullPath.GetHashCode()))
            {
                this[node.FullPath.GetHashCode()] = item;
            }
            else
            {
                Add(node.FullPath.GetHashCode(), item);
            }
        }


        public void LoadViewState(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (ContainsKey(node.FullPath.GetHashCode()))
                {
                    TreeNodeStateItem item = this[node.FullPath.GetHashCode()];
                    LoadStateItem(node, item);
                }
            }
        }

        private void SaveSubtreeNodeStates(TreeNode subtreeRootNode)
        {
            foreach (TreeNode node in subtreeRootNode.Nodes)
            {
                StoreNodeItem(node);
                SaveSubtreeNodeStates(node);
            }
        }

        private void LoadSubtreeNodeStates(TreeNodeStateItem subtreeStateItem, TreeNode subtreeRootNode)
        {
            foreach (TreeNode node in subtreeRootNode.Nodes)
            {
                if (ContainsKey(node.FullPath.GetHashCode()))
                {
                    TreeNodeStateItem item = this[node.FullPath.GetHashCode()];
                    LoadStateItem(node, item);
                }
            }
        }

        private void LoadStateItem(TreeNode node, TreeNodeStateItem item)
        {
            if (item != null)
            {
                // Saved expansion is only applied by expanding, so a node saved as collapsed keeps
                // whatever expansion it has now.
                if (item.Expanded) node.Expand();
                if (item.IsSelected) m_selectedNode = node;
                if (item.Checked != node.Checked) node.Checked = item.Checked;
                // Recursion goes one level down per call, and stops under any child whose path has
                // no saved entry.
                LoadSubtreeNodeStates(item, node);
            }
        }
    }
}
