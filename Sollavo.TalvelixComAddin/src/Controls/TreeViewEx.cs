namespace Sollavo.TalvelixComAddin.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    using Sollavo.TalvelixApiCommon;
    using Sollavo.TalvelixApiCommon.DataModel;
    using Sollavo.TalvelixComAddin.Forms;
    using Sollavo.Util;

    using ApiPropertyGroup = Sollavo.Util.Properties.PropertyGroup;
    using Preferences = Sollavo.TalvelixClientCommon.DataModel.Preferences;
    using TreeViewState = Sollavo.TalvelixComAddin.DataModel.TreeViewState;

    /// <summary>
    /// Represents a control consisting of a tree view, and search results view.  Used to
    /// display a data structure from the database in a heirarchical and searchable way.
    /// This control is pretty heavily dependant upon the <see cref="AddinHelper"/> and
    /// <see cref="FieldConfig"/> classes.
    /// </summary>
    /// <remarks>
    /// Fired events: This control defines a <see cref="SelectionChange"/> event.  As this
    /// name implies, this event is called when the control's selected node is changed.
    /// </remarks>
    public class TreeViewEx : UserControl
    {
        #region Constant Definitions

        /// <summary>Constant for the namespace image index in ImageList1</summary>
        private const int IMG_NAMESPACE = 0;

        /// <summary>Constant for the field image index in ImageList1</summary>
        private const int IMG_FIELD = 1;

        /// <summary>Constant for the group image index in ImageList1</summary>
        private const int IMG_GROUP = 2;

        /// <summary>Constant for the deprecated field image index in ImageList1</summary>
        private const int IMG_DEPRECATED_FIELD = 3;

        /// <summary>Constant for the hidden field image index in ImageList1</summary>
        private const int IMG_HIDDEN_FIELD = 4;

        /// <summary>Constant for the internal field image index in ImageList1</summary>
        private const int IMG_INTERNAL_FIELD = 5;

        /// <summary>The name of the product being used</summary>
        private const string PRODUCT_NAME = "TalvelixApi";

        /// <summary>Name of the quantity classification restriction applied to field classification</summary>
        private const string CLASS_QUANTITY = "Quantity";

        /// <summary>Name of the value classification restriction applied to field classification</summary>
        private const string CLASS_VALUE = "Value";

        #endregion Constant Definitions

        /// <summary>
        /// Allows other classes to be aware of events that happen in the tree view.
        /// This method might be better as an event handler if needed in the future.
        /// </summary>
        public event TreeViewEventHandler SelectionChange;

        /// <summary>
        /// Allows other classes to be aware of events that happen in the tree view.
        /// This method might be better as an event handler if needed in the future.
        /// </summary>
        public event TreeViewEventHandler CheckedChange;

        #region Fields

        /// <summary>A flag indicating whether or not events should be fired</summary>
        public bool EventsEnabled = true;

        /// <summary>Dictionary of tree view states for each method</summary>
        private Dictionary<string, TreeViewState> m_treeViewStates = new Dictionary<string, TreeViewState>();

        /// <summary>The currently selected method name</summary>
        private string m_selectedMethod;

        /// <summary>The type of instrument to show in the tree</summary>
        /// <remarks>Certain fields are restricted to certain instrument types</remarks>
        private InstrumentType m_applicableType;

        /// <summary>Indicates whether or not the control will always auto-deselect unchecked nodes</summary>
        private bool m_allowAutoDeselect;

        /// <summary>The list of fields belonging to the current method that are checked</summary>
        private List<TreeNodeEx> m_multiFields = new List<TreeNodeEx>();

        /// <summary>Indicates whether our cached list of multi fields for the current method should be refreshed</summary>
        private bool m_refreshMultiFields = true;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of TreeViewEx
        /// </summary>
        public TreeViewEx()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the underlying treeview control.
        /// </summary>
        public TreeView Tree
        {
            get { return this.tvMain; }
        }

        /// <summary>
        /// Gets or sets the instrument type of the fields to show.
        /// </summary>
        public InstrumentType ApplicableType
        {
            get { return m_applicableType; }
            set { m_applicableType = value; }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Clears the field search text.
        /// </summary>
        internal void ClearSearch()
        {
            this.txtSearch.Clear();
        }

        /// <summary>
        /// Resets the state of the treeview to give us a blank canvas.
        /// </summary>
        internal void ResetViewStates()
        {
            // This discards the saved expand and collapse state for every method, so the next
            // display of any method starts collapsed.
            m_treeViewStates.Clear();
        }

        /// <summary>
        /// Returns the list of selected namespaces.
        /// </summary>
        /// <remarks>
        /// The way this actually works is in-fact a bit complex.  Essentually what we do here is find
        /// all of the selected namespaces (which, note, are currently auto-deselected upon any selections
        /// outside of each namespace).  We then do some checking to ensure the selected node does
        /// actually match the found node, and if it does, we return that node as the first in the list
        /// of found nodes.
        /// </remarks>
        /// <returns>The list of selected namespaces</returns>
        internal List<ApiDataDefinition> GetSelectedNamespaces()
        {
            // This reads the cached m_multiFields directly, so the result reflects the checked
            // fields as of the last MultiFields rebuild. If nothing is selected and nothing is
            // checked, the list is empty.
            List<ApiDataDefinition> namespaces = new List<ApiDataDefinition>();
            ApiDataDefinition ns = null;

            // First, just find the selected namespace in case we need it
            ApiDataDefinition selectedNs = GetSelectedNodeNamespace();

            try
            {
                // If the selected node is not null, and there are no multi fields, we just
                // return the namespace for that field.
                if (selectedNs != null && m_multiFields.Count == 0)
                {
                    namespaces.Add(selectedNs);
                }

                // If the multi fields are non-zero, then scan for namespaces.
                else if (m_multiFields.Count > 0)
                {
                    // If we have a selected node, and that node matches a found node, add it first
                    if (selectedNs != null)
                    {
                        // The selected node's namespace goes first, but only if some checked field
                        // lies in it. Otherwise the order follows the checked fields.
                        foreach (TreeNodeEx node in m_multiFields)
                        {
                            ns = GetNamespace(node);
                            if (ns == selectedNs)
                            {
                                namespaces.Add(ns);
                                break;
                            }
                        }
                    }

                    // Then, search the multi fields normally
                    foreach (TreeNodeEx node in m_multiFields)
                    {
                        ns = GetNamespace(node);
                        // Each namespace appears once, in the order its first checked field is
                        // found.
                        if (ns != null && !namespaces.Contains(ns))
                        {
                            namespaces.Add(ns);
                        }
                    }

                    // This is the auto-deselection logic.  We only select nodes in the selected namespace,
                    // so other nodes will not show as checked when switching back to them
                    if (namespaces.Count > 0 && selectedNs != null)
                    {
                        // Auto-deselect applies when this control allows it or when the add-in
                        // configuration requests it.
                        if (m_allowAutoDeselect || AddinConfig.Instance.AutoDeselectFields)
                        {
                            // Events are suppressed while unchecking, so AfterCheck neither
                            // cascades nor raises CheckedChange for each node. The previous flag
                            // value is restored rather than forced back to true.
                            bool oldState = EventsEnabled;
                            try
                            {
                                EventsEnabled = false;
                                foreach (TreeNodeEx node in m_multiFields)
                                {
                                    ns = GetNamespace(node);
                                    if (ns != selectedNs)
                                    {
                                        node.Checked = false;
                                        // Ancestors of an unchecked field are cleared as well,
                                        // since they no longer have every descendant checked.
                                        for (TreeNode p = node.Parent; p != null; p = p.Parent)
                                        {
                                            p.Checked = false;
                                        }
                                    }
                                }
                                // The checked fields must be rebuilt on next access
                                m_refreshMultiFields = true;

                                // Clear the contents and re-add only things from the current namespace
                                namespaces.Clear();
                                namespaces.Add(selectedNs);
                            }
                            finally
                            {
                                EventsEnabled = oldState;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
            return namespaces;
        }

        #endregion Public methods

        #region Handle nodes being checked

        /// <summary>
        /// Checks whether a node and all of its children are checked.
        /// </summary>
        /// <param name="node">Node to check</param>
        /// <returns>True if the node and all of its children are checked</returns>
        private bool AllDescendantsChecked(TreeNode node)
        {
            // Check childnodes
            foreach (TreeNode subNode in node.Nodes)
            {
                // A node with no children counts as fully checked, which ends the recursion at
                // fields.
                if (!subNode.Checked || !AllDescendantsChecked(subNode))
                {
                    return false;
                }
            }

            // If we get to here, all the children are checked (or none exist)
            return true;
        }

        /// <summary>
        /// Returns the namespace for a node.
        /// </summary>
        /// <param name="node">Node to find the namespace for</param>
        /// <returns>Namespace for the node</returns>
        private ApiDataDefinition GetNamespace(TreeNodeEx node)
        {
            // Only namespace nodes carry an ApiDataDefinition, so the walk climbs towards the
            // root. It returns null if no ancestor carries one.
            object obj = node.Property as ApiDataDefinition;
            while (node != null && obj == null)
            {
                if (node.Parent != null)
                {
                    // Travel up the tree to find the parent node
                    node = node.Parent as TreeNodeEx;
                    obj = node.Property as ApiDataDefinition;
                }
                else
                {
                    break;
                }
            }
            return obj as ApiDataDefinition;
        }

        /// <summary>
        /// Returns the namespace for the currently selected node.
        /// </summary>
        /// <returns>Namespace for the node, or null if there is no selected node</returns>
        private ApiDataDefinition GetSelectedNodeNamespace()
        {
            var selectedNode = this.tvMain.SelectedNode as TreeNodeEx;
            // Placeholder message nodes have no Property, so they yield no namespace.
            if ((selectedNode != null) && (selectedNode.Property != null))
            {
                return this.GetNamespace(selectedNode);
            }
            return null;
        }

        #endregion Handle nodes being checked

        #region Method namespace search

        /// <summary>
        /// Performs a search for a like-named namespace and field.  If found, the
        /// search will find and select the result.
        /// </summary>
        /// <param name="nameSpace">Namespace name to search for</param>
        /// <param name="fieldName">Field name to search for</param>
        /// <param name="exactMatch">if set to <c>true</c> [exact match].</param>
        internal void Find(string nameSpace, string fieldName, bool exactMatch)
        {
            List<TreeNode> results = new List<TreeNode>();
            // Namespaces are matched by prefix among the top-level nodes only. The field search
            // inside each match is recursive, so it also finds fields under groups.
            FindByName(this.tvMain.Nodes, nameSpace, true, results, false);
            if (results.Count > 0)
            {
                foreach (TreeNode node in results)
                {
                    List<TreeNode> results2 = new List<TreeNode>();
                    FindByName(node.Nodes, fieldName, exactMatch, results2, true);

                    // The first namespace containing any matching field wins. All of its matches
                    // are made visible and the first one is selected.
                    if (results2.Count > 0)
                    {
                        foreach (TreeNode result2 in results2)
                        {
                            result2.EnsureVisible();
                        }

                        this.tvMain.SelectedNode = results2[0];

                        // Kick out of the function
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Search the treeview for nodes the match an expression
        /// </summary>
        /// <param name="nodes">Nodes to search</param>
        /// <param name="text">Text to search</param>
        /// <param name="exactMatch">Exact match the property text</param>
        /// <param name="matchedNodes">List of found nodes</param>
        /// <param name="recurse">Recurse child nodes</param>
        private void FindByName(
            TreeNodeCollection nodes,
            string text,
            bool exactMatch,
            List<TreeNode> matchedNodes,
            bool recurse)
        {
            // Loop through nodes
            foreach (TreeNode treeNode in nodes)
            {
                TreeNodeEx node = treeNode as TreeNodeEx;
                if (node == null)
                {
                    continue;
                }

                string propertyText = null;

                // Get text from node property
                if (node.Property != null)
                {
                    if (node.Property is ApiDataDefinition)
                    {
                        propertyText = ((ApiDataDefinition)node.Property).Namespace;
                    }
                    else if (node.Property is ApiProperty)
                    {
                        propertyText = AddinHelper.GetPropertyName((ApiProperty)node.Property);
                    }
                }

                // Match node text against search expression
                if (propertyText != null)
                {
                    // Both comparisons ignore case and culture. A non-exact search matches any
                    // name starting with the text.
                    if ((exactMatch && propertyText.Equals(text, StringComparison.InvariantCultureIgnoreCase)) ||
                        (!exactMatch && propertyText.StartsWith(text, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        matchedNodes.Add(node); // Match
                    }
                }

                // Recurse children
                if (recurse)
                {
                    FindByName(node.Nodes, text, exactMatch, matchedNodes, recurse);
                }
            }
        }

        /// <summary>
        /// Find nodes where the specified property may be applied
        /// </summary>
        /// <param name="rootNode">Parent node</param>
        /// <param name="prop">Property</param>
        /// <returns>Collection of nodes</returns>
        private List<TreeNode> FindAnchorNodes(TreeNodeEx rootNode, ApiProperty prop)
        {
            // bFound records that at least one group is hidden, or that the field has no group. The
            // root node is then added once, however many hidden groups the field has.
            bool bFound = prop.Groups.Count == 0;
            List<TreeNode> nodes = new List<TreeNode>();

            // Find group nodes
            if (prop.Groups.Count > 0)
            {
                bool bGroupFound;
                foreach (ApiPropertyGroup group in prop.Groups.Values)
                {
                    // A hidden group places the field beneath the root node
                    if (group.Hidden.HasValue && group.Hidden.Value)
                    {
                        bFound = true;
                        continue;
                    }

                    bGroupFound = false;
                    string groupName = AddinHelper.GetGroupDisplayName(group);

                    // Search existing nodes
                    foreach (TreeNodeEx node in rootNode.Nodes)
                    {
                        // Groups are matched by display text, case-insensitively. A group node
                        // already created for an earlier field, or from the namespace's
                        // GroupNames, is reused.
                        if (node.Property != null && node.Property is ApiPropertyGroup &&
                            node.Text.Equals(groupName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            nodes.Add(node);
                            bGroupFound = true;
                            break;
                        }
                    }

                    if (bGroupFound)
                    {
                        // Nothing to do; we found a match and used it
                        continue;
                    }

                    // If we get to here, we need to append a new group object
                    TreeNodeEx groupNode = new TreeNodeEx(groupName);
                    rootNode.Nodes.Add(groupNode);
                    groupNode.ImageIndex = IMG_GROUP;
                    groupNode.SelectedImageIndex = IMG_GROUP;
                    groupNode.Property = group;

                    // Add to the return list
                    nodes.Add(groupNode);
                }
            }

            if (bFound)
            {
                // Hidden group found
                nodes.Add(rootNode);
            }

            return nodes;
        }

        #endregion Method namespace search

        #region Events

        /// <summary>
        /// Occurs when the node selection has changed.
        /// </summary>
        private void AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The guard stops reentry when a SelectionChange handler changes the selection. It
            // also ignores selection changes made while other code has events disabled.
            if (!this.EventsEnabled)
            {
                return;
            }

            try
            {
                this.EventsEnabled = false;
                TreeNodeEx node = this.SelectedNode;

                // The checked fields must be rebuilt on next access
                this.m_refreshMultiFields = true;

                if (node != null && this.SelectionChange != null)
                {
                    SelectionChange(this, new TreeViewEventArgs(node));
                }
            }
            finally
            {
                this.EventsEnabled = true;
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonClearSearch control.  Clears the
        /// seqrch text box.
        /// </summary>
        private void btnClearSearch_Click(object sender, EventArgs e)
        {
            this.ClearSearch();
        }

        /// <summary>
        /// Occurs when a node is checked or unchecked
        /// </summary>
        private void AfterCheck(object sender, TreeViewEventArgs e)
        {
            // While EventsEnabled is false, this handler does nothing. The cascades below rely on
            // that, so setting Checked on other nodes does not recurse into this method.
            if (this.EventsEnabled)
            {
                this.m_refreshMultiFields = true;

                // If the node has child nodes, set them all to match the parent node state
                if (e.Node.Nodes.Count > 0)
                {
                    try
                    {
                        this.EventsEnabled = false;
                        SetNodeCheckedState(e.Node, e.Node.Checked);
                    }
                    finally
                    {
                        this.EventsEnabled = true;
                    }
                }

                // If the change to this field resulted in a parent node not being checked
                // (node is being unchecked) then walk up the tree and uncheck any and
                // all parent nodes
                if (!e.Node.Checked)
                {
                    try
                    {
                        this.EventsEnabled = false;
                        for (TreeNode parentNode = e.Node.Parent;
                             parentNode != null && !AllDescendantsChecked(parentNode);
                             parentNode = parentNode.Parent)
                        {
                            parentNode.Checked = false;
                        }
                    }
                    finally
                    {
                        this.EventsEnabled = true;
                    }
                }

                // Fire an event
                if (this.CheckedChange != null)
                {
                    // Handlers receive null event args and must not read them.
                    this.CheckedChange(this, null);
                }
            }
        }

        /// <summary>
        /// Sets the check state of a node and all its children.
        /// </summary>
        /// <param name="node">Parent node</param>
        /// <param name="isChecked">True/false flag</param>
        private void SetNodeCheckedState(TreeNode node, bool isChecked)
        {
            // Check the current node
            node.Checked = isChecked;

            // Check childnodes
            foreach (TreeNode subNode in node.Nodes)
            {
                SetNodeCheckedState(subNode, isChecked);
            }
        }

        /// <summary>
        /// Gets a list of fields belonging to the method that are marked for application by the plugin,
        /// meaning that only checked fields will be put in the list.
        /// </summary>
        /// <returns>A list of corresponding nodes</returns>
        internal List<TreeNodeEx> MultiFields
        {
            get
            {
                try
                {
                    // The list is rebuilt lazily, only after a selection or check change has
                    // marked it stale.
                    if (this.m_refreshMultiFields)
                    {
                        m_multiFields.Clear();

                        foreach(TreeNode node in this.tvMain.Nodes)
                        {
                            GetCheckedNodes(node as TreeNodeEx, m_multiFields);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddinHelper.LogError(ex);
                }
                finally
                {
                    // The stale flag is cleared even when the rebuild throws. A partial list is
                    // then kept until the next selection or check change.
                    m_refreshMultiFields = false;
                }

                return m_multiFields;
            }
        }

        /// <summary>
        /// should auto-deselect be applied
        /// </summary>
        public bool AllowAutoDeselect
        {
            get { return m_allowAutoDeselect; }
            set { m_allowAutoDeselect = value; }
        }

        /// <summary>
        /// Traverses a treeview node and its child nodes to find checked, non-root nodes.
        /// </summary>
        /// <param name="rootNode">Parent node</param>
        /// <param name="nodes">List of node values to update</param>
        private void GetCheckedNodes(TreeNodeEx rootNode, List<TreeNodeEx> nodes)
        {
            if (rootNode != null)
            {
                if (rootNode.Checked)
                {
                    // Only checked field nodes are collected. Checked group and namespace nodes
                    // are descended into but never added themselves.
                    if (rootNode.Property is ApiProperty)
                    {
                        // Everything else below this node should be child items, so add it and get
                        // out of the loop
                        nodes.Add(rootNode);
                        return;
                    }
                }

                foreach(TreeNode node in rootNode.Nodes)
                {
                    GetCheckedNodes(node as TreeNodeEx, nodes);
                }
            }
        }

        #endregion Events

        #region Public methods

        /// <summary>
        /// Populates the tree view for the specified calculation method, and clears
        /// the search text box
        /// </summary>
        /// <remarks>
        /// If clearSearch is set to true, then this method will cause the search text
        /// box be cleared.  This means the populate method will not be called again,
        /// and so the populate method needs to be called again from this method
        /// </remarks>
        public void ShowMethodFields(string methodName, bool clearSearch)
        {
            // The outgoing method must be captured before m_selectedMethod is overwritten, so
            // Populate saves the view state under the old key.
            string prevMethodName = m_selectedMethod;

            m_selectedMethod = methodName;
            Populate(clearSearch, prevMethodName, false);
        }

        /// <summary>Delegate that is defined to allow invocation from multi-threads.</summary>
        public delegate void PopulateDelegate(bool clearSearch, string prevMethodName, bool ignoreState);

        /// <summary>
        /// Populates the treeview control with the members of the data
        /// set belonging to the specified calculation method
        /// </summary>
        /// <remarks>Can be invoked from multiple threads.</remarks>
        public void Populate(bool clearSearch, string prevMethodName, bool ignoreState)
        {
            // Check whether we need to handle this request from another thread
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until Populate has run on the UI thread. Every
                // tree access below therefore happens on the thread that owns the control.
                this.Invoke(new PopulateDelegate(this.Populate), clearSearch, prevMethodName, ignoreState);
                return;
            }
            
            try
            {
                // Freeze the tree while we work on it (improves performance a lot)
                tvMain.BeginUpdate();

                // Save the current view state into the dictionary
                var previousTreeState = default(TreeViewState);
                // Expand and collapse state is saved under the method being left, before the nodes
                // are cleared. The search box and the preference toggles pass the current method
                // here, so repopulating one method keeps its own state.
                if (!ignoreState && prevMethodName != null)
                {
                    // Find or create the saved state for the previous method
                    if (!m_treeViewStates.ContainsKey(prevMethodName))
                    {
                        previousTreeState = new TreeViewState();
                        m_treeViewStates.Add(prevMethodName, previousTreeState);
                    }
                    else
                    {
                        previousTreeState = m_treeViewStates[prevMethodName];
                    }

                    // Save expand/collapse state of existing nodes
                    if (previousTreeState != null)
                    {
                        previousTreeState.SaveViewState(this.tvMain.Nodes);
                    }
                }

                // Delete all nodes before displaying
                tvMain.Nodes.Clear();

                // Clear the search textbox if required (e.g. we are loading
                // a different calc method)
                if (clearSearch)
                {
                    // Events are suppressed while clearing, so txtSearch_TextChanged does not
                    // start a nested Populate in the middle of this one.
                    EventsEnabled = false;
                    txtSearch.Clear();
                    EventsEnabled = true;
                }

                // With no method selected, the tree is left empty and the finally block adds the
                // placeholder message.
                if (!String.IsNullOrEmpty(m_selectedMethod))
                {
                    // Top-level nodes are Namespace objects
                    ApiMethodDefinition apiMethod =
                        FieldConfig.getInstance(false).MethodDefinitions.findDataDefinitionSet(m_selectedMethod);
                    if (apiMethod != null)
                    {
                        // Loop through all data definitions (root nodes)
                        foreach (ApiDataDefinition dataDef in apiMethod.DataDefinitions)
                        {
                            // Skip namespace if hidden
                            if (dataDef.Hidden.HasValue && dataDef.Hidden.Value)
                            {
                                continue;
                            }

                            // Create root node
                            TreeNodeEx dataDefNode = new TreeNodeEx(dataDef.DisplayName);
                            tvMain.Nodes.Add(dataDefNode);
                            dataDefNode.ImageIndex = IMG_NAMESPACE;
                            dataDefNode.SelectedImageIndex = IMG_NAMESPACE;

                            // Save the data item
                            dataDefNode.Property = dataDef;

                            // Create group node beneath the root
                            if (dataDef.GroupNames != null && FieldConfig.getInstance(false).PropertyGroups != null)
                            {
                                foreach (string gp in dataDef.GroupNames)
                                {
                                    ApiPropertyGroup group =
                                        FieldConfig.getInstance(false).PropertyGroups.Find(gp);

                                    if (group != null)
                                    {
                                        // Skip hidden groups
                                        if (group.Hidden.HasValue && group.Hidden.Value)
                                        {
                                            continue;
                                        }

                                        TreeNodeEx node = new TreeNodeEx(AddinHelper.GetGroupDisplayName(group));
                                        dataDefNode.Nodes.Add(node);
                                        node.ImageIndex = IMG_GROUP;
                                        node.SelectedImageIndex = IMG_GROUP;
                                        node.Property = group;
                                    }
                                }
                            }

                            // Now loop through all the properties
                            foreach (ApiProperty prop in dataDef.Properties.Values)
                            {
                                string displayName = AddinHelper.GetPropertyDisplayName(prop);

                                // If we have a filter applied, check this here
                                if (string.IsNullOrEmpty(txtSearch.Text) ||
                                    displayName.ToUpper().Contains(txtSearch.Text.ToUpper()))
                                {
                                    // Check the user is permitted to see this field
                                    if (AddinHelper.IsPermitted(apiMethod, prop) && CanDisplayField(prop))
                                    {
                                        // Find out where to place the property
                                        List<TreeNode> anchorNodes = FindAnchorNodes(dataDefNode, prop);
                                        foreach (TreeNodeEx anchorNode in anchorNodes)
                                        {
                                            // Create the node
                                            TreeNodeEx newProperty = new TreeNodeEx(displayName);
                                            anchorNode.Nodes.Add(newProperty);

                                            // Hidden takes priority over deprecated, and
                                            // deprecated over internal. Only one image is shown
                                            // per field.
                                            int imageIndex = IMG_FIELD;
                                            if (prop.Hidden.HasValue && prop.Hidden.Value)
                                            {
                                                imageIndex = IMG_HIDDEN_FIELD;
                                            }
                                            else if (prop.Deprecated)
                                            {
                                                imageIndex = IMG_DEPRECATED_FIELD;
                                            }
                                            else if (!String.IsNullOrEmpty(prop.Category) &&
                                                     prop.Category.ToLower().Contains("internal"))
                                            {
                                                imageIndex = IMG_INTERNAL_FIELD;
                                            }

                                            newProperty.ImageIndex = imageIndex;
                                            newProperty.SelectedImageIndex = imageIndex;

                                            // Example: method namespace "A", data namespace "B"
                                            // and property name "C" give "A.B.C".
                                            newProperty.FieldName = String.Format(
                                                "{0}.{1}.{2}",
                                                apiMethod.Namespace,
                                                dataDef.Namespace,
                                                AddinHelper.GetPropertyName(prop));

                                            // Save the data item
                                            newProperty.Property = prop;
                                        }
                                    }
                                }
                            }

                            // Process top level nodes
                            foreach (TreeNodeEx node in tvMain.Nodes)
                            {
                                // Group nodes emptied by the search or the filters are removed
                                // first. The pass below can then also drop a namespace whose only
                                // children were those groups. This runs after each namespace is
                                // built, over every namespace built so far.
                                this.RemoveChildlessNodes(node.Nodes);
                            }

                            // Process root nodes separately, to handle namespace nodes
                            this.RemoveChildlessNodes(this.tvMain.Nodes);

                            // Expand nodes
                            if (!String.IsNullOrEmpty(txtSearch.Text))
                            {
                                // Search results are fully expanded. Without search text, the
                                // restored view state decides which nodes are open.
                                tvMain.ExpandAll();
                            }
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
                // Disable the tree if there are no nodes
                this.tvMain.Enabled = this.tvMain.Nodes.Count > 0;
                this.tvMain.ShowLines = this.tvMain.Nodes.Count > 0;
                if (this.tvMain.Nodes.Count == 0)
                {
                    if (this.txtSearch.Text.Length > 0)
                    {
                        tvMain.Nodes.Add("No fields match the search criteria");
                    }
                    else
                    {
                        // This message also appears when no method is selected or the method is
                        // not found, because the tree is empty in those cases too.
                        tvMain.Nodes.Add("You do not have permission to access any fields");
                    }
                }

                // Restore the expand/collapse state of the nodes if required
                TreeViewState treeState = null;
                // State is restored under the newly selected method's key. A method that has never
                // been left has no entry, so its first display uses the default collapsed layout.
                if (!ignoreState && m_selectedMethod != null &&
                    m_treeViewStates.TryGetValue(m_selectedMethod, out treeState) && (treeState != null))
                {
                    treeState.LoadViewState(this.tvMain.Nodes);

                    // The saved selection is applied only when the tree already has a selected
                    // node at this point.
                    if ((treeState.SelectedNode != null) && (this.tvMain.SelectedNode != null))
                    {
                        // Reset the selected node
                        this.tvMain.SelectedNode = treeState.SelectedNode;
                        this.tvMain.SelectedNode.EnsureVisible();
                    }
                }

                // Unfreeze the tree now that we're done updating it
                tvMain.EndUpdate();

                if (tvMain.Nodes.Count > 0)
                {
                    // Selecting the first node happens after EndUpdate and replaces any selection
                    // restored above. It raises AfterSelect, which marks the checked-field cache
                    // for rebuild and passes the new node to SelectionChange handlers.
                    this.tvMain.SelectedNode = this.tvMain.Nodes[0];
                }
            }
        }

        /// <summary>
        /// Removes child-less group nodes (because they may have been filtered out
        /// by the search text box)
        /// </summary>
        private void RemoveChildlessNodes(TreeNodeCollection nodes)
        {
            // Loop through each root node
            List<TreeNodeEx> removeNodes = new List<TreeNodeEx>();
            // Nodes are collected first and removed afterwards, because removing from a
            // TreeNodeCollection during foreach would break the enumeration.
            foreach (TreeNodeEx node in nodes)
            {
                // Find group nodes
                if (node.Level == 0 || node.Property is ApiPropertyGroup)
                {
                    // Remove if there are no properties
                    if (node.Nodes.Count == 0)
                    {
                        removeNodes.Add(node);
                    }
                }
            }

            foreach (TreeNodeEx node in removeNodes)
            {
                nodes.Remove(node);
            }
        }

        #endregion Public methods

        #region Field filtering

        /// <summary>
        /// Determines whether a field may be shown in the tree, based on the product,
        /// the user preferences, the user type and the applicable instrument type
        /// </summary>
        /// <param name="prop">Field to check</param>
        /// <returns>True if the field may be displayed</returns>
        private bool CanDisplayField(ApiProperty prop)
        {
            // A field with no name is never shown.
            if (prop == null || prop.Name == null)
            {
                return false;
            }

            // Only show fields that belong to this product
            if (!String.IsNullOrEmpty(prop.Product) && !prop.Product.Contains(PRODUCT_NAME))
            {
                return false;
            }

            // Delta fields may be hidden by preference
            if (prop.Name.EndsWith("Delta", StringComparison.InvariantCultureIgnoreCase) &&
                !Preferences.getInstance().ShowDeltaFields)
            {
                return false;
            }

            // Quantity fields may be hidden by preference
            if (!Preferences.getInstance().ShowQuantityFields &&
                !String.IsNullOrEmpty(prop.Classification) && prop.Classification.Contains(CLASS_QUANTITY))
            {
                return false;
            }

            // Value fields may be hidden by preference
            if (!Preferences.getInstance().ShowValueFields &&
                !String.IsNullOrEmpty(prop.Classification) && prop.Classification.Contains(CLASS_VALUE))
            {
                return false;
            }

            // Hidden and deprecated fields are only shown to internal users
            if ((prop.Hidden.HasValue && prop.Hidden.Value) || prop.Deprecated)
            {
                return AddinHelper.IsInternalUser;
            }

            // Check the field applies to this client type
            if (!AddinHelper.IsInternalUser && !FieldConfigHelper.isElementApplicable(AddinHelper.ClientType, prop))
            {
                return false;
            }

            // Check the field applies to the selected instrument type
            if (m_applicableType != default(InstrumentType) && prop.ApplicableTypes.Length != 0)
            {
                bool applicable = false;
                foreach (string type in prop.ApplicableTypes)
                {
                    if ((type.Equals("Bond", StringComparison.InvariantCultureIgnoreCase) && m_applicableType == InstrumentType.Bond) ||
                        (type.Equals("Equity", StringComparison.InvariantCultureIgnoreCase) && m_applicableType == InstrumentType.Equity))
                    {
                        applicable = true;
                        break;
                    }
                }

                if (!applicable)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion Field filtering

        #region Drawing routines

        /// <summary>
        /// Handles custom drawing of the treeview, and allows "hot" highlighting to 
        /// appear different when the control does not have focus
        /// </summary>
        private void DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            TreeView tree = sender as TreeView;
            // The fill is widened by 5 pixels beyond the text bounds.
            Rectangle bounds = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width + 5, e.Bounds.Height);
            string s = e.Node.Text;
            Graphics g = e.Graphics;
            System.Drawing.Font font = tree.Font;

            // If this node is selected, paint the node with V4-like colour
            if ((e.State & TreeNodeStates.Selected) != 0)
            {
                System.Drawing.Color bgColor = Color.FromArgb(50, 94, 139);
                System.Drawing.Color fgColor = Color.White;

                g.FillRectangle(new SolidBrush(bgColor), bounds);
                g.DrawString(s, font, new SolidBrush(fgColor), e.Node.Bounds.X, e.Node.Bounds.Y);
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        #endregion Drawing routines

        #region Search box property setting

        /// <summary>
        /// Sets initial states when control is loaded
        /// </summary>
        private void TreeViewEx_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                this.btnDeltas.Checked = Preferences.getInstance().ShowDeltaFields;
                this.btnDeltas.CheckedChanged += this.btnDeltas_CheckedChanged;
                // Exactly one item ends up checked when at least one preference is on. With both
                // preferences off, none of the three items is checked.
                this.CheckToolstripPullDown(this.btnQuantityOrValue, this.mnuQuantityAndValue, Preferences.getInstance().ShowQuantityFields && Preferences.getInstance().ShowValueFields);
                this.CheckToolstripPullDown(this.btnQuantityOrValue, this.mnuQuantity, Preferences.getInstance().ShowQuantityFields && !Preferences.getInstance().ShowValueFields);
                this.CheckToolstripPullDown(this.btnQuantityOrValue, this.mnuValue, !Preferences.getInstance().ShowQuantityFields && Preferences.getInstance().ShowValueFields);
                // The Idle handler polls login, connection and tree state, so button enablement
                // follows changes that raise no event here.
                Application.Idle += this.Application_Idle;
            }
        }

        /// <summary>
        /// Performs idle loop calculations which enable or disable certain controls as appropriate
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            bool loggedIn = AddinHelper.IsLoggedIn && AddinHelper.IsConnected;

            this.btnClearSearch.Enabled = this.txtSearch.Text.Length > 0;
            this.txtSearch.Enabled = loggedIn;

            // Properties is available only for field nodes, not for groups, namespaces or
            // placeholder messages.
            this.btnProperties.Enabled = loggedIn && this.SelectedNode != null &&
                (this.SelectedNode.Property is ApiProperty);

            this.btnClearSelection.Enabled = loggedIn && this.tvMain.Nodes.Count > 0;
            this.btnDeltas.Enabled = loggedIn && this.tvMain.Nodes.Count > 0;
            this.btnQuantityOrValue.Enabled = loggedIn && this.tvMain.Nodes.Count > 0;
        }

        /// <summary>
        /// Handles the TextChanged event of the txtSearch control;
        /// repopulates the tree with updated searching applied
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            if (this.EventsEnabled)
            {
                // Every keystroke rebuilds the whole tree. The current method is passed as the
                // previous one, so its view state is saved before the rebuild.
                this.Populate(false, m_selectedMethod, false);
            }
        }

        #endregion Search box property setting

        /// <summary>
        /// Gets the selected node, and casts it to a TreeNodeEx object
        /// </summary>
        /// <returns>The selected node as a <see cref="TreeNodeEx"/> object</returns>
        public TreeNodeEx SelectedNode
        {
            get
            {
                TreeNodeEx node = null;
                if (this.tvMain.SelectedNode != null)
                {
                    node = this.tvMain.SelectedNode as TreeNodeEx;
                }
                return node;
            }
        }

        /// <summary>
        /// Show the field properties dialog box
        /// </summary>
        /// <param name="property"></param>
        private static void ShowFieldProperties(object property)
        {
            if (property != null)
            {
                FieldPropertiesForm propsForm = new FieldPropertiesForm(property as ApiProperty);
                // The dialog is modal, so the tree cannot change until it is closed.
                propsForm.ShowDialog();
            }
        }

        /// <summary>
        /// Double-clicking a node field displays the properties dialog box,
        /// in the same way that clicking the button will
        /// </summary>
        private void tvMain_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                TreeNodeEx node = this.SelectedNode;
                if (node != null)
                {
                    // Only a left double-click on a field node opens the dialog. Groups and
                    // namespaces pass null and are ignored.
                    ShowFieldProperties(node.Property as ApiProperty);
                }
            }
        }

        /// <summary>
        /// Clicking the field properties button will display the properties dialog box of the
        /// currently selected node
        /// </summary>
        private void btnProperties_Click(object sender, EventArgs e)
        {
            if (this.SelectedNode != null)
            {
                ShowFieldProperties(this.SelectedNode.Property);
            }
        }

        /// <summary>
        /// Clicking the clear selection button will uncheck all nodes in the tree
        /// and fire the checked change event
        /// </summary>
        private void btnClearSelection_Click(object sender, EventArgs e)
        {
            // Events stay enabled here, so each node that changes state also goes through
            // AfterCheck before the final CheckedChange below.
            foreach (TreeNode node in this.tvMain.Nodes)
            {
                this.SetNodeCheckedState(node, false);
            }

            // Fire an event
            if (this.CheckedChange != null)
            {
                this.CheckedChange(this, null);
            }
        }

        /// <summary>
        /// Displays or hides delta fields as necessary, and causes the tree to repopulate with
        /// the updated results
        /// </summary>
        private void btnDeltas_CheckedChanged(object sender, EventArgs e)
        {
            // The preference is written before repopulating, because CanDisplayField reads it
            // during Populate.
            Preferences.getInstance().ShowDeltaFields = this.btnDeltas.Checked;
            this.Populate(false, this.m_selectedMethod, false);
        }

        /// <summary>
        /// Enables or disables quantity or/and value fields, and causes the tree to repopulate with
        /// the updated results
        /// </summary>
        private void QuantityValueChanged(object sender, EventArgs e)
        {
            // The menu items act as a radio group: only the clicked item stays checked.
            foreach (ToolStripMenuItem item in this.btnQuantityOrValue.DropDownItems)
            {
                this.CheckToolstripPullDown(this.btnQuantityOrValue, item, item == sender);
            }

            // Example: "Quantity" gives quantity on and value off, "Value" the reverse, and "Both"
            // turns both on.
            Preferences.getInstance().ShowQuantityFields = (this.mnuQuantity.Checked || this.mnuQuantityAndValue.Checked);
            Preferences.getInstance().ShowValueFields = (this.mnuValue.Checked || this.mnuQuantityAndValue.Checked);

            this.Populate(false, this.m_selectedMethod, false);
        }

        /// <summary>
        /// Checks a menu item, and also changes the parent button picture accordingly
        /// </summary>
        private void CheckToolstripPullDown(ToolStripDropDownButton toolStripDropDownItem, ToolStripMenuItem item, bool isChecked)
        {
            item.Checked = isChecked;
            // Unchecking leaves the button image alone. The button shows the last item that was
            // checked.
            if (isChecked)
            {
                toolStripDropDownItem.Image = item.Image;
                toolStripDropDownItem.ToolTipText = item.ToolTipText;
            }
        }

        /// <summary>
        /// Returns the list of checked nodes or the currently selected node
        /// </summary>
        /// <returns></returns>
        internal List<ApiProperty> GetSelectedProperties()
        {
            var nodes = new List<ApiProperty>();
            // Checked fields take precedence over the selected node. Non-field selections, such as
            // groups, yield an empty list.
            if (this.MultiFields.Count > 0)
            {
                foreach (TreeNodeEx node in this.MultiFields)
                {
                    ApiProperty prop = node.Property as ApiProperty;
                    if (prop != null)
                    {
                        nodes.Add(prop);
                    }
                }
            }
            else if (this.SelectedNode != null)
            {
                ApiProperty prop = this.SelectedNode.Property as ApiProperty;
                if (prop != null)
                {
                    nodes.Add(prop);
                }
            }
            return nodes;
        }

        #region Component Designer generated code

        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TreeView tvMain;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnClearSearch;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnProperties;
        private System.Windows.Forms.ToolStripButton btnClearSelection;
        private System.Windows.Forms.ToolStripButton btnDeltas;
        private System.Windows.Forms.ToolStripDropDownButton btnQuantityOrValue;
        private System.Windows.Forms.ToolStripMenuItem mnuQuantity;
        private System.Windows.Forms.ToolStripMenuItem mnuValue;
        private System.Windows.Forms.ToolStripMenuItem mnuQuantityAndValue;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeViewEx));
            this.tvMain = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnClearSearch = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnProperties = new System.Windows.Forms.ToolStripButton();
            this.btnClearSelection = new System.Windows.Forms.ToolStripButton();
            this.btnDeltas = new System.Windows.Forms.ToolStripButton();
            this.btnQuantityOrValue = new System.Windows.Forms.ToolStripDropDownButton();
            this.mnuQuantity = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuValue = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuQuantityAndValue = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvMain
            // 
            this.tvMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvMain.CheckBoxes = true;
            this.tvMain.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.tvMain.ForeColor = System.Drawing.Color.FromArgb(32, 31, 53);
            this.tvMain.HideSelection = false;
            this.tvMain.ImageIndex = 0;
            this.tvMain.ImageList = this.imageList1;
            this.tvMain.Location = new System.Drawing.Point(0, 24);
            this.tvMain.Name = "tvMain";
            this.tvMain.SelectedImageIndex = 0;
            this.tvMain.Size = new System.Drawing.Size(379, 374);
            this.tvMain.TabIndex = 1;
            this.tvMain.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.AfterCheck);
            this.tvMain.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.DrawNode);
            this.tvMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.AfterSelect);
            this.tvMain.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tvMain_MouseDoubleClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "VSObject_Namespace.bmp");
            this.imageList1.Images.SetKeyName(1, "VSObject_Field.bmp");
            this.imageList1.Images.SetKeyName(2, "VSObject_Union_Friend.bmp");
            this.imageList1.Images.SetKeyName(3, "DeprecatedField.bmp");
            this.imageList1.Images.SetKeyName(4, "HiddenField.bmp");
            this.imageList1.Images.SetKeyName(5, "InternalField.bmp");
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.FromArgb(50, 54, 59);
            this.label1.Location = new System.Drawing.Point(3, 407);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 14);
            this.label1.TabIndex = 2;
            this.label1.Text = "Search:";
            // 
            // txtSearch
            // 
            this.txtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearch.Location = new System.Drawing.Point(54, 404);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(288, 20);
            this.txtSearch.TabIndex = 3;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            // 
            // btnClearSearch
            // 
            this.btnClearSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearSearch.Image = Resources.ClearSearch;
            this.btnClearSearch.Location = new System.Drawing.Point(348, 402);
            this.btnClearSearch.Name = "btnClearSearch";
            this.btnClearSearch.Size = new System.Drawing.Size(25, 25);
            this.btnClearSearch.TabIndex = 4;
            this.toolTip1.SetToolTip(this.btnClearSearch, "Clear search results");
            this.btnClearSearch.UseVisualStyleBackColor = true;
            this.btnClearSearch.Click += new System.EventHandler(this.btnClearSearch_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.FromArgb(244, 248, 250);
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnProperties,
            this.btnClearSelection,
            this.btnDeltas,
            this.btnQuantityOrValue});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(379, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnProperties
            // 
            this.btnProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnProperties.Image = Resources.Properties;
            this.btnProperties.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnProperties.Name = "btnProperties";
            this.btnProperties.Size = new System.Drawing.Size(23, 22);
            this.btnProperties.Text = "toolStripButton1";
            this.btnProperties.ToolTipText = "Show Properties";
            this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
            // 
            // btnClearSelection
            // 
            this.btnClearSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnClearSelection.Image = Resources.ClearCheckBoxes;
            this.btnClearSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClearSelection.Name = "btnClearSelection";
            this.btnClearSelection.Size = new System.Drawing.Size(23, 22);
            this.btnClearSelection.Text = "toolStripButton1";
            this.btnClearSelection.ToolTipText = "Clear Checked Fields";
            this.btnClearSelection.Click += new System.EventHandler(this.btnClearSelection_Click);
            // 
            // btnDeltas
            // 
            this.btnDeltas.Checked = true;
            this.btnDeltas.CheckOnClick = true;
            this.btnDeltas.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnDeltas.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnDeltas.Image = Resources.Delta;
            this.btnDeltas.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDeltas.Name = "btnDeltas";
            this.btnDeltas.Size = new System.Drawing.Size(23, 22);
            this.btnDeltas.Text = "toolStripButton1";
            this.btnDeltas.ToolTipText = "Show/Hide Delta Fields";
            // 
            // btnQuantityOrValue
            // 
            this.btnQuantityOrValue.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnQuantityOrValue.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuQuantity,
            this.mnuValue,
            this.mnuQuantityAndValue});
            this.btnQuantityOrValue.Image = Resources.QuantityValue;
            this.btnQuantityOrValue.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnQuantityOrValue.Name = "btnQuantityOrValue";
            this.btnQuantityOrValue.Size = new System.Drawing.Size(29, 22);
            this.btnQuantityOrValue.Text = "Show Quantity and Value";
            // 
            // mnuQuantity
            // 
            this.mnuQuantity.Image = Resources.Quantity;
            this.mnuQuantity.Name = "mnuQuantity";
            this.mnuQuantity.Size = new System.Drawing.Size(153, 22);
            this.mnuQuantity.Text = "Quantity Fields";
            this.mnuQuantity.ToolTipText = "Show Quantity Fields";
            this.mnuQuantity.Click += new System.EventHandler(this.QuantityValueChanged);
            // 
            // mnuValue
            // 
            this.mnuValue.Image = Resources.Value;
            this.mnuValue.Name = "mnuValue";
            this.mnuValue.Size = new System.Drawing.Size(153, 22);
            this.mnuValue.Text = "Value Fields";
            this.mnuValue.ToolTipText = "Show Value Fields";
            this.mnuValue.Click += new System.EventHandler(this.QuantityValueChanged);
            // 
            // mnuQuantityAndValue
            // 
            this.mnuQuantityAndValue.Checked = true;
            this.mnuQuantityAndValue.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuQuantityAndValue.Image = Resources.QuantityValue;
            this.mnuQuantityAndValue.Name = "mnuQuantityAndValue";
            this.mnuQuantityAndValue.Size = new System.Drawing.Size(153, 22);
            this.mnuQuantityAndValue.Text = "Both";
            this.mnuQuantityAndValue.ToolTipText = "Show Quantity and Value Fields";
            this.mnuQuantityAndValue.Click += new System.EventHandler(this.QuantityValueChanged);
            // 
            // TreeViewEx
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.btnClearSearch);
            this.Controls.Add(this.txtSearch);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tvMain);
            this.Name = "TreeViewEx";
            this.Size = new System.Drawing.Size(379, 437);
            this.Load += new System.EventHandler(this.TreeViewEx_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Component Designer generated code
    }
}
