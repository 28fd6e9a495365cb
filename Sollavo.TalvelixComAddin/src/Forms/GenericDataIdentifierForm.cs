/*
 * Builds a modal dialog in which the user assembles a semicolon-separated identifier query for one
 * data definition, from fixed values or from spreadsheet cell references. The constructor groups
 * the definition's visible identifiers by category into a case-insensitive sorted map.
 * createControls lays out one row per category, and mapIdentifier then loads an existing
 * identifier string into those rows. Rows are tied to their categories through _controls, and to
 * their companion buttons, overlay boxes and checkboxes through name links in _referencedControls.
 * Each edit rebuilds the string with buildIdentifier to set the OK button, and IdentifierResult
 * returns that string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixComAddin.Controls;

namespace Sollavo.TalvelixComAddin.Forms {
    /// <summary>
    /// Generic dialog  for constructing data identifiers for a particular product.
    /// </summary>
    public partial class GenericDataIdentifierForm : Form {
        /// <summary>
        /// Prefixes of a rank type name that pick the up or down arrow image in
        /// populateRankTypesList; they are matched case-insensitively, so a rank type beginning
        /// topby also gets the up arrow.
        /// </summary>
        private const string TOP_BY = "TopBy";
        private const string BOTTOM_BY = "BottomBy";

        /// <summary>
        /// Display text of the rank type entry that stands for no explicit type. getComboValue
        /// compares a rank item's ToString against it and yields an empty value on a match, so
        /// RankType drops out of the built string.
        /// </summary>
        public const string DEFAULT = "<Default>";

        // Map from data identifier category to data identifier definition.
        private SortedList<string, ApiIdentifierList> _categoryIdentifierMap = new SortedList<string, ApiIdentifierList>(StringComparer.InvariantCultureIgnoreCase);

        // Controls mapped against identifier category for selected data identifier.
        private Dictionary<string, Control> _controls = new Dictionary<string, Control>(StringComparer.InvariantCultureIgnoreCase);

        // Map controls which are related to each other. e.g. reference buttons and text boxes.
        private Dictionary<string, string> _referencedControls = new Dictionary<string, string>();

        // The current data identifier.
        private TalvelixFormulaParams _currentIdentifier = new TalvelixFormulaParams();

        // The data identifier definition.
        private ApiDataDefinition _dataDefinition;

        // Indicates if the rank is optional for this product
        private bool _rankOptional;

        // User preferences
        private Preferences _preferences;

        // Tooltip control.
        private ToolTip _toolTip = new ToolTip();

        /// <summary>
        /// title may be null or empty, in which case the definition's display name is used.
        /// rankOptional sets the initial state of the Turn ranking off box, and defaultCategory
        /// receives any part of currentIdentifier that has no name= prefix.
        /// </summary>
        public GenericDataIdentifierForm(string title, ApiDataDefinition dataDefinition, string currentIdentifier,
            bool rankOptional = false, string defaultCategory = null) {

            // Creates the OK and Cancel buttons first; createControls later moves them below the
            // generated rows.
            this.InitializeComponent();

            _dataDefinition = dataDefinition;
            // Hands the incoming string and its literal flag to FromIdentifierString with
            // _currentIdentifier as the target; the visible controls are filled separately by
            // mapIdentifier below.
            TalvelixFormulaParams.FromIdentifierString(_currentIdentifier,
                                                  currentIdentifier,
                                                  TalvelixFormulaParams.TextBoxValueIsLiteral(currentIdentifier));

            if (!String.IsNullOrEmpty(title)) {
                this.Text = title;
            }
            else {
                // Example: a DisplayName of Prices gives the title Prices Data Identifier.
                this.Text = dataDefinition.DisplayName + " Data Identifier";
            }

            _rankOptional = rankOptional;

            // Read by createControls to preselect the InstrumentType entry.
            _preferences = Preferences.getInstance();

            // Get the group of supported identifiers based on their category.
            foreach (ApiIdentifier identifier in dataDefinition.SupportedIdentifiers.Identifiers) {
                // Hidden identifiers are put in no group, so they get no row.
                if (!identifier.Hidden.Value) {
                    string category = identifier.Type;   // Will be null for most identifiers

                    // Identifiers without a Type are grouped under their own name and form
                    // one-member groups. Identifiers that share a Type share one group and one
                    // row, e.g. two identifiers of Type Instrument become a single Instrument row.
                    if (String.IsNullOrEmpty(category)) {
                        category = identifier.Name;
                    }
                    ApiIdentifierList groupedIdentifiers = null;

                    // Find list of identifiers in same category
                    if (!_categoryIdentifierMap.TryGetValue(category, out groupedIdentifiers)) {
                        // The first identifier seen for a category creates its list; the map's
                        // comparer treats Date and DATE as the same key.
                        groupedIdentifiers = new ApiIdentifierList();
                        _categoryIdentifierMap.Add(category, groupedIdentifiers);
                    }
                    groupedIdentifiers.Add(identifier);
                }
            }
            
            // Order matters: mapIdentifier looks up the controls and companion names that
            // createControls creates, and setOkButtonState reads the values mapIdentifier has set.
            // Scaling runs after layout so it covers every generated control.
            createControls();
            mapIdentifier(currentIdentifier, defaultCategory);
            setOkButtonState();

            AddinHelper.ScaleControls(this);
        }

        /// <summary>
        /// Identifier as a string.
        /// </summary>
        public string IdentifierResult {
            get {
                // Rebuilt from the controls on every read, so it reflects the current selections;
                // it is an empty string when no enabled control yields a value.
                return buildIdentifier();
            }

        }

        /// <summary>
        /// Determines if the current identifier is valid.
        /// Child classes can override this method and provide any further client side validation checks (if required)
        /// </summary>
        /// <param name="identifier">Identifier as string</param>
        protected virtual bool isValidIdentifier(string identifier) {
            // A non-empty string is valid unless it consists of one part starting Rank=. Examples:
            // Rank=3 is rejected, ANY=X;Rank=3 is accepted, and an empty string is rejected.
            bool valid = false;

            if (!String.IsNullOrEmpty(identifier)) {
                string[] parts = identifier.Split(';');

                if (parts.Length != 0) {
                    valid = true;
                    if (parts.Length == 1 && parts[0].StartsWith("Rank=", StringComparison.OrdinalIgnoreCase)) {
                        valid = false; // Just a rank is not considered valid.
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Each editable row forwards its change event here so the OK button follows the current
        /// validity.
        /// </summary>
        private void textControl_TextChanged(object sender, EventArgs e) {
            setOkButtonState();
        }

        private void comboBox_SelectedValueChanged(object sender, EventArgs e) {
            setOkButtonState();
        }

        // 
        // When rank type selection changes, adjust the Rank number up/down to the max
        // for the selected rank type.
        //
        private void imageCombo_SelectedValueChanged(object sender, EventArgs e) {
            setOkButtonState();

            // Adjust rank upper limit for selected rank type.
            ImageComboItem selected = (sender as ImageCombo).SelectedItem as ImageComboItem;

            if (selected != null) {
                GenericRankDisplayItem rankDisplayItem = selected.Item as GenericRankDisplayItem;

                if (rankDisplayItem != null && (rankDisplayItem.RankMaximum != null)) {
                    // Relies on a control registered under the category Rank. createControls walks
                    // the keys in sorted order, so a Rank category is registered before RankType
                    // and is already present when the rank type list is populated.
                    NumericUpDownControl upDownControl = _controls["Rank"] as NumericUpDownControl;
                    // Example: choosing a type whose maximum is 10 caps the stepper at 10. An item
                    // without a RankMaximum keeps the previous limit.
                    upDownControl.Maximum = rankDisplayItem.RankMaximum.MaximumRanking;
                }
            }
        }

        private void imageCombo_DrawItem(object sender, DrawItemEventArgs e) {
            // Index -1 is passed when there is no item to draw, e.g. for an empty list.
            if (e.Index == -1) {
                return;
            }

            ImageComboItem imageComboItem = (sender as ImageCombo).Items[e.Index] as ImageComboItem;

            if (imageComboItem != null) {
                GenericRankDisplayItem rankDisplayItem = imageComboItem.Item as GenericRankDisplayItem;

                if (rankDisplayItem != null) {
                    string displayText = rankDisplayItem.ToString();

                    // For the highlighted entry the full text is also shown as a tooltip just to
                    // the right of the item.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
                        _toolTip.Show(displayText, this,
                                     new Point(e.Bounds.X + e.Bounds.Width, e.Bounds.Y));
                    }
                    // Only the text is drawn, in black, at the item's top-left corner; items that
                    // are not an ImageComboItem wrapping a GenericRankDisplayItem are not drawn.
                    e.DrawBackground();
                    e.Graphics.DrawString(displayText, e.Font, Brushes.Black, new Point(e.Bounds.X, e.Bounds.Y));
                }
            }
        }

        private void buttonRef_ModeChanged(object sender, EventArgs e) {
            // Swaps which of the list and its overlay text box is visible.
            setCellReferenceMode((sender as ReferenceButton));
        }

        // Adjust text box for cell reference mode
        private void buttonRef_CellReferenceChanged(object sender, StringEventArgs e) {
            ReferenceButton buttonRef = sender as ReferenceButton;

            // The button name maps to its list's name, and that name plus _text maps to the
            // overlay box, e.g. buttonRefInstrumentType to combo_InstrumentType, then
            // combo_InstrumentType_text to textBoxRefInstrumentType.
            string textControlName = _referencedControls[_referencedControls[buttonRef.Name] + "_text"];
            Control[] controls = Controls.Find(textControlName, false);

            if ((controls.Length > 0) && (controls[0] is TextBox)) {
                // Copies the chosen reference into the overlay box, which getComboValue later
                // reads as the row's value.
                controls[0].Text = e.Value;
            }
        }

        /// <summary>
        /// Handler for 'Turn ranking off' check box.
        /// </summary>
        private void disableRankCheckBox_CheckChanged(object sender, EventArgs e) {
            CheckBox cb = sender as CheckBox;

            setRankOnOffState(cb);
        }

        // Populate the form with controls which reflect the data identifier query
        // available for the requested product.
        private void createControls() {
            // Rows start at (12, 9) and each registered row moves down 25 pixels. Labels are 70
            // pixels wide at X and inputs start at X + 72. tabIndex counts up across all generated
            // controls, so tabbing follows row order.
            Point nextControlPosition = new Point(12, 9);
            int tabIndex = 1;
            // Set when a RankType group exists but the definition has no rank maximums, so that
            // group gets no input control.
            bool foundRankTypeControls = false;

            // For each discrete identifier type, create a label plus a read-only control to
            // show the user available values.
            foreach (string category in _categoryIdentifierMap.Keys) {
                ApiIdentifierList identifierInGroup = _categoryIdentifierMap[category];

                if (identifierInGroup.Identifiers.Length > 0) {
                    ApiIdentifier firstInGroup = identifierInGroup.Identifiers[0];

                    // Label first
                    string labelText = category;

                    // A one-member group uses the identifier's Name, otherwise the category; the
                    // text is lowercased and then title-cased, and a one-member group's
                    // DisplayName wins when it differs from Name. Example: Name DATE with
                    // DisplayName DATE gives Date:, while a DisplayName of Trade Date is used as
                    // it stands.
                    if (identifierInGroup.Identifiers.Length == 1) {
                        labelText = firstInGroup.Name;
                    }
                    labelText = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(labelText.ToLower());

                    if ((identifierInGroup.Identifiers.Length == 1) && (firstInGroup.DisplayName != firstInGroup.Name)) {
                        labelText = firstInGroup.DisplayName;
                    }
                    Control upDownOrComboOrTextControl = null;

                    Label label = new Label();

                    label.Location = new Point(nextControlPosition.X, nextControlPosition.Y + 2);
                    label.Name = "label_" + category;
                    label.TabIndex = 2;
                    label.Text = labelText + ":";
                    label.AutoEllipsis = true;
                    label.Size = new System.Drawing.Size(70, 13);

                    // Don't bother adding 'rank type' label if there are no rank maximums.
                    if (!firstInGroup.Name.Equals("RankType", StringComparison.OrdinalIgnoreCase) ||
                            (_dataDefinition.RankMaximums.Count > 0)) {
                        // The label is left out only for a RankType group when the definition has
                        // no rank maximums, matching the input control that is skipped below.
                        this.Controls.Add(label);
                    }

                    // Next create matching associated control.
                    if (firstInGroup.Name.Equals("Rank", StringComparison.OrdinalIgnoreCase)) {
                        // A group whose first identifier is Rank becomes a stepper from 1 to
                        // MaxRank, plus a checkbox that disables it.
                        NumericUpDownControl upDown = new NumericUpDownControl();

                        upDown.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
                        upDown.AutoSize = true;
                        upDown.CellReference = "";
                        upDown.Location = new Point(nextControlPosition.X + 72, nextControlPosition.Y);

                        // Just in-case. Shouldn't happen.
                        int maxRank = _dataDefinition.MaxRank;

                        // The decimal int-array constructor reads the first element as the
                        // unsigned low 32 bits, so a negative MaxRank such as -1 would become
                        // 4294967295; it is replaced by 20 before that.
                        if (maxRank < 0) {
                            maxRank = 20;
                        }
                        upDown.Maximum = new Decimal(new int[] { maxRank, 0, 0, 0 });
                        upDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
                        upDown.Name = "upDown_" + category;
                        upDown.Size = new Size(121, 22);
                        upDown.TabIndex = tabIndex++;
                        upDown.Value = new decimal(new int[] { 1, 0, 0, 0 });

                        // With a null parameter this leaves the stepper at its initial value of 1.
                        populateUpDownStepper(upDown, null);
                        upDownOrComboOrTextControl = upDown;

                        // Add off button.
                        CheckBox cb = new CheckBox();

                        cb.Location = new Point(upDown.Location.X + upDown.Size.Width + 5, nextControlPosition.Y);
                        // Checked is set before the handler is attached, so no event fires here.
                        // The loop after all rows are created applies the state once the rank type
                        // list also exists.
                        cb.Checked = getInitialRankOnOffState();
                        cb.TabIndex = tabIndex++;
                        cb.Text = "Turn ranking off";
                        cb.Name = "disableRank_" + category;
                        cb.CheckStateChanged += new EventHandler(disableRankCheckBox_CheckChanged);

                        // Links the checkbox name to the stepper name so setRankOnOffState can
                        // find the stepper.
                        _referencedControls.Add(cb.Name, upDown.Name);
                        this.Controls.Add(cb);
                    }
                    else if (firstInGroup.Name.Equals("RankType", StringComparison.OrdinalIgnoreCase)) {
                        // A rank type list is only built when the definition offers rank maximums.
                        if (_dataDefinition.RankMaximums.Count > 0) {
                            ImageCombo imageCombo = new ImageCombo();

                            imageCombo.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
                            imageCombo.DrawMode = DrawMode.OwnerDrawFixed;
                            imageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
                            imageCombo.FormattingEnabled = true;
                            imageCombo.Location = new Point(nextControlPosition.X + 72, nextControlPosition.Y);
                            imageCombo.Name = "imageCombo_" + category;
                            imageCombo.Size = new Size(230, 22);
                            imageCombo.TabIndex = tabIndex++;
                            imageCombo.SelectedValueChanged += new EventHandler(imageCombo_SelectedValueChanged);

                            // With a null rank type parameter this selects the first entry, if
                            // there is one.
                            populateRankTypesList(imageCombo, _dataDefinition.RankMaximums, null);

                            upDownOrComboOrTextControl = imageCombo;

                            // Replaces the title-cased label text computed above.
                            label.Text = "Rank Type:";

                            imageCombo.Location.Offset(imageCombo.Width + 5, 0);

                            // Add function button
                            createReferenceButton(imageCombo, category, label.Text, tabIndex++);
                            // The overlay text box copies the list's position, size and tab index,
                            // so it takes the list's place when reference mode is on.
                            createReferenceTextBox(imageCombo, category, tabIndex);
                        }
                        else {
                            // No control is created here; the flag causes this category to be
                            // removed from the map after the loop.
                            foundRankTypeControls = true;
                        }
                    }
                    else if (firstInGroup.AvailableValues.Count == 0) { // This case we assume will only ever correspond to 'Date'
                        // A group with no available values whose first identifier is not Rank or
                        // RankType gets a free text control. Its value may be a reference written
                        // with a leading =, which buildIdentifier recognises.
                        TextIdentifierControl text = new TextIdentifierControl();

                        text.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
                        text.AutoSize = true;
                        text.CellRefBoxPrompt = "Please select a cell which contains a " + labelText + " identifier";
                        text.CellRefBoxTitle = "Select " + labelText;
                        text.Identifier = "";
                        text.Location = new Point(nextControlPosition.X + 72, nextControlPosition.Y);
                        text.Size = new Size(276, 22);
                        text.Name = "text_" + category;
                        text.TabIndex = tabIndex++;
                        text.IdentifierTextChanged += new EventHandler(textControl_TextChanged);
                        upDownOrComboOrTextControl = text;
                    }
                    else { // ComboBox
                        // Every other group gets a drop-down of its first identifier's available
                        // values, 230 pixels wide, with a reference button and an overlay box.
                        ComboBox comboBox = new ComboBox();

                        comboBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));

                        comboBox.FormattingEnabled = true;
                        comboBox.Location = new Point(nextControlPosition.X + 72, nextControlPosition.Y);
                        comboBox.Size = new Size(148 + 32 + 50, 22);
                        comboBox.Name = "combo_" + category;
                        comboBox.TabIndex = tabIndex++;
                        comboBox.SelectedIndexChanged += new EventHandler(comboBox_SelectedValueChanged);

                        string selectedValue = null;

                        // For InstrumentType the stored preference is an index into the available
                        // values and is used only when below the count. Example: a preference of 2
                        // picks the third value, while 5 with three values leaves selectedValue
                        // null and the first entry is selected.
                        if (firstInGroup.Name.Equals("InstrumentType", StringComparison.OrdinalIgnoreCase)) {
                            if ((_preferences != null) && (_preferences.InstrumentQueryType < firstInGroup.AvailableValues.Count)) {
                                selectedValue = firstInGroup.AvailableValues[_preferences.InstrumentQueryType].Name;
                            }
                        }
                        // On this branch the list is non-empty, so populateComboBoxList's fallback
                        // to index 0 has an item to select.
                        populateComboBoxList(comboBox, firstInGroup.AvailableValues, selectedValue);
                        upDownOrComboOrTextControl = comboBox;

                        createReferenceButton(comboBox, category, labelText, tabIndex++);
                        createReferenceTextBox(comboBox, category, tabIndex);
                    }

                    // Only the first control for a category is registered and shown. A RankType
                    // group without rank maximums registers nothing, so no null control enters
                    // _controls and no row space is used.
                    if (!_controls.ContainsKey(category)) {
                        // Just checking with the RankType ... never seeen a data definition
                        // (apart from the Generic test one) that has a rank other than 1, but no rank type.
                        if (!firstInGroup.Name.Equals("RankType", StringComparison.OrdinalIgnoreCase) ||
                                (_dataDefinition.RankMaximums.Count > 0)) {
                            nextControlPosition.Y += 25;

                            _controls.Add(category, upDownOrComboOrTextControl);
                            this.Controls.Add(upDownOrComboOrTextControl);
                        }
                    }
                }
            }

            //If no rank maximums exist, it is not possible to create custom ones, hence don't allow
            //selection of RankType 
            if (foundRankTypeControls) {
                // The map's comparer is case-insensitive, so this removes a RankType key in any
                // spelling. Without it mapIdentifier would find the category in the map but no
                // control for it in _controls.
                _categoryIdentifierMap.Remove("RANKTYPE");
            }

            // Applies each rank checkbox's initial state now that the stepper and the rank type
            // list both exist.
            foreach (Control c in this.Controls) {
                if (c is CheckBox) {
                    CheckBox cb = c as CheckBox;

                    if (cb.Name.StartsWith("disableRank", StringComparison.OrdinalIgnoreCase)) {
                        setRankOnOffState(cb);
                    }
                }
            }

            _toolTip = new ToolTip();

            // The buttons sit 15 pixels below the next free row and the form grows to fit. Example
            // with three rows: Y ends at 9 + 75 = 84, the buttons go to 99 and the form height is
            // 159.
            buttonOk.Location = new Point(buttonOk.Location.X, nextControlPosition.Y + 15);
            buttonOk.TabIndex = tabIndex++;

            buttonCancel.Location = new Point(buttonCancel.Location.X, nextControlPosition.Y + 15);
            buttonCancel.TabIndex = tabIndex++;

            this.Height = nextControlPosition.Y + 75;
        }

        /// <summary>
        /// Build an identifier query string from the state of the dialog's controls.
        /// </summary>
        private string buildIdentifier() {
            // Collects one value per enabled control, keyed by category, with a flag for cell
            // references. Disabled controls, such as a rank stepper switched off by its checkbox,
            // and empty values contribute nothing.
            string newIdentifier = String.Empty;
            string identifierValue = String.Empty;
            Dictionary<string, KeyValuePair<string, bool>> rawIdentifiers = new Dictionary<string, KeyValuePair<string, bool>>();
            bool cellRefFound = false;

            // Extract values of known entry types.
            foreach (string category in _controls.Keys) {
                Control control = _controls[category];

                if (control.Enabled) {
                    bool identifierIsCellReference = false;
                    identifierValue = String.Empty;

                    if (control is TextIdentifierControl) {
                        identifierValue = (control as TextIdentifierControl).Text;
                        // A text value starting with = is a reference; the = is dropped, e.g. =B2
                        // becomes B2.
                        identifierIsCellReference = isCellReference(identifierValue);

                        if (identifierIsCellReference) {
                            identifierValue = identifierValue.Remove(0, 1);
                        }
                    }
                    else if (control is ComboBox) {
                        ComboBox comboBox = control as ComboBox;

                        identifierValue = getComboValue(comboBox, ref identifierIsCellReference);
                    }
                    else if (control is NumericUpDownControl) {
                        NumericUpDownControl upDown = control as NumericUpDownControl;

                        if (upDown.CellReferenceMode) {
                            identifierIsCellReference = true;
                            identifierValue = upDown.CellReference;
                        }
                        else {
                            // The # custom format writes the value without decimal places or group
                            // separators.
                            identifierValue = String.Format("{0:#}", upDown.Value);
                        }
                    }

                    if (!String.IsNullOrEmpty(identifierValue)) {
                        if (identifierIsCellReference) {
                            cellRefFound = true;
                        }
                        rawIdentifiers.Add(category, new KeyValuePair<string, bool>(identifierValue, identifierIsCellReference));
                    }
                }
            }

            // Construct identifier from raw identifier data - correctly formatting
            // with & and " characters as appropriate.
            if (rawIdentifiers.Count > 0) {
                // If any part is a reference, the result becomes a spreadsheet string expression:
                // literal text is quoted and references are joined with &. Example with ANY=ABC
                // then a Rank reference A1: "ANY=ABC;Rank="&A1, and with the reference first:
                // "Rank="&A1&";ANY=ABC". Without references it is ANY=ABC;Rank=3.
                StringBuilder newId = new StringBuilder();

                if (cellRefFound) {
                    newId.Append("\"");
                }
                int index = 0;

                foreach (string key in rawIdentifiers.Keys) {
                    KeyValuePair<string, bool> idValue = rawIdentifiers[key];
                    string idToAdd = idValue.Key;

                    if (idValue.Value) {
                        // A reference closes the quote that is open before it and, unless it is
                        // last, reopens one after it.
                        idToAdd = String.Format("{0}{1}{2}", "\"&", idToAdd, (index < (rawIdentifiers.Count - 1) ? "&\"" : ""));
                    }
                    else {
                        // A literal in last position closes the quote opened at the start whenever
                        // a reference was present.
                        idToAdd = String.Format("{0}{1}", idToAdd, (cellRefFound && index == (rawIdentifiers.Count - 1)) ? "\"" : "");
                    }
                    string categoryId = key;

                    // One-member groups are written by their identifier name, multi-member groups
                    // by their category.
                    if (_categoryIdentifierMap.ContainsKey(key)) {
                        ApiIdentifierList identList = _categoryIdentifierMap[key];

                        if (identList.Identifiers.Length == 1) {
                            categoryId = identList.Identifiers[0].Name;
                        }
                    }
                    // For now, the API counterpart for 'Instrument' is 'Any'
                    newId.Append(String.Format("{0}={1}", (categoryId == "Instrument" ? "ANY" : categoryId), idToAdd));

                    if (index < (rawIdentifiers.Count - 1)) {
                        newId.Append(";");
                    }
                    index++;
                }
                newIdentifier = newId.ToString();
            }
            return newIdentifier;
        }

        /// <summary>
        /// Populate dialog's controls from passed identifier.
        /// </summary>
        private void mapIdentifier(string identifier, string defaultCategory) {
            // Expects the format that buildIdentifier produces: one quote at each end is stripped,
            // then the string is split into parts on ; and each part on =.
            char splitChar = ';';

            // Handle any superfluous double quotes.
            if (identifier.StartsWith("\"")) {
                identifier = identifier.Remove(0, 1);
            }

            if (identifier.EndsWith("\"")) {
                identifier = identifier.Remove(identifier.Length - 1, 1);
            }

            if (!String.IsNullOrWhiteSpace(identifier)) {
                string[] parts = identifier.Split(splitChar);

                foreach (string part in parts) {
                    // Only the first two pieces are read, e.g. Rank="&A1 splits into Rank and
                    // "&A1.
                    string[] idParts = part.Split('=');
                    string identifierValue = null;
                    string categoryOrName = null;

                    // A bare value with no name goes to defaultCategory when the map has it,
                    // otherwise to the first key in sorted order, which is also the first row.
                    if (idParts.Length == 1) {
                        identifierValue = idParts[0].Trim();

                        if (_categoryIdentifierMap.Count > 0) {
                            // Use default category if given and it's available in our controls
                            if (defaultCategory != null && _categoryIdentifierMap.Keys.Contains(defaultCategory)) {
                                categoryOrName = defaultCategory;
                            }
                            else {
                                // Supply the first one as the first item is selected
                                // by default.
                                categoryOrName = _categoryIdentifierMap.Keys[0];
                            }
                        }
                    }
                    else if (idParts.Length > 1) {
                        identifierValue = idParts[1].Trim();

                        string identifierName = idParts[0].Trim();

                        // Establish the category - might be a 'name' rather than category
                        categoryOrName = this.findIdentifierCategory(identifierName);

                        if (String.IsNullOrEmpty(categoryOrName)) {
                            categoryOrName = identifierName;
                        }
                    }

                    if (!String.IsNullOrEmpty(categoryOrName)) {
                        ParamValueDescriptor valueDescriptor = new ParamValueDescriptor(identifierValue);
                        // ParamValueDescriptor decides whether the value is a literal or a
                        // reference; for references its Value is used in place of the raw text.
                        bool textboxValueIsLiteral = valueDescriptor.IsLiteral;

                        // Parts whose category has no row are ignored.
                        if (_categoryIdentifierMap.ContainsKey(categoryOrName)) {
                            Control control = _controls[categoryOrName];

                            if (control is TextIdentifierControl) {
                                TextIdentifierControl cellRefControl = control as TextIdentifierControl;

                                if (!textboxValueIsLiteral) {
                                    // A reference is shown with a leading =, which buildIdentifier
                                    // strips again when building.
                                    cellRefControl.Text = "=" + valueDescriptor.Value;
                                }
                                else {
                                    cellRefControl.Text = identifierValue;
                                }

                            }
                            else if (control is ComboBox) {
                                ComboBox comboValue = control as ComboBox;

                                setComboValue(comboValue, (textboxValueIsLiteral ? identifierValue : valueDescriptor.Value), !textboxValueIsLiteral);
                            }
                            else if (control is NumericUpDownControl) {
                                NumericUpDownControl upDownStepper = control as NumericUpDownControl;

                                if (!textboxValueIsLiteral) {
                                    upDownStepper.CellReference = valueDescriptor.Value;
                                }
                                else {
                                    decimal currentValue = 1;
                                    decimal newValue = upDownStepper.Minimum;

                                    // A literal outside the stepper's range, or one that does not
                                    // parse, falls back to Minimum rather than being clamped, e.g.
                                    // 25 with a maximum of 20 gives 1.
                                    if (decimal.TryParse(identifierValue, out currentValue) &&
                                            (currentValue <= upDownStepper.Maximum && currentValue >= upDownStepper.Minimum)) {
                                        newValue = currentValue;
                                    }
                                    upDownStepper.Value = newValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        private string getComboValue(ComboBox comboBox, ref bool cellReference) {
            // Reads a list row through its companions: names from _referencedControls lead to the
            // reference button and the overlay box. If either is missing the result is empty and
            // cellReference is false. In reference mode the overlay text is returned as a
            // reference; otherwise the selected entry's Name or rank type is returned.
            string comboValue = String.Empty;

            cellReference = false;

            string buttonName = _referencedControls[comboBox.Name + "_button"];
            string textboxName = _referencedControls[comboBox.Name + "_text"];

            // Find button ...
            Control[] controls = Controls.Find(buttonName, false);

            if (controls.Length > 0) {
                ReferenceButton button = controls[0] as ReferenceButton;

                // Find text box
                controls = Controls.Find(textboxName, false);

                if (controls.Length > 0) {
                    TextBox text = controls[0] as TextBox;

                    if (button.CellReferenceMode) {
                        cellReference = true;
                        // The overlay text is returned as it stands, without stripping any leading
                        // =.
                        comboValue = text.Text;
                    }
                    else {
                        object selectedValue = comboBox.SelectedItem;

                        if (selectedValue != null) {
                            object item = selectedValue;

                            if (selectedValue is ImageComboItem) {
                                item = (selectedValue as ImageComboItem).Item;
                            }

                            if (item is ApiAvailableValue) {
                                comboValue = (item as ApiAvailableValue).Name;
                            }
                            else if (item is GenericRankDisplayItem) {
                                GenericRankDisplayItem rankDisplayItem = item as GenericRankDisplayItem;

                                // The <Default> rank entry yields an empty value, which
                                // buildIdentifier then omits.
                                if (rankDisplayItem.ToString() != DEFAULT) {
                                    comboValue = rankDisplayItem.RankMaximum.RankType.ToString();
                                }
                                else {
                                    comboValue = String.Empty;
                                }
                            }
                        }
                    }
                }
            }
            return comboValue;
        }

        private void setComboValue(ComboBox comboBox, string value, bool cellReference) {
            // For references the row's button is switched into reference mode and the overlay box
            // receives the value; literals are matched against the list's entries instead.
            if (cellReference) {
                string buttonName = _referencedControls[comboBox.Name + "_button"];
                string textboxName = _referencedControls[comboBox.Name + "_text"];

                // Find button ...
                Control[] controls = Controls.Find(buttonName, false);

                if (controls.Length > 0) {
                    ReferenceButton button = controls[0] as ReferenceButton;

                    button.CellReferenceMode = true;

                    // Find text box
                    controls = Controls.Find(textboxName, false);

                    if (controls.Length > 0) {
                        TextBox text = controls[0] as TextBox;

                        text.Text = value;
                    }
                }
            }
            else {
                selectComboBoxValue(comboBox, value);
            }
        }

        private string findIdentifierCategory(string identifierName) {
            // Searches the groups in sorted key order and returns the first key whose list finds
            // the name. It returns an empty string when none does, which mapIdentifier treats as
            // not found.
            string category = String.Empty;

            foreach (string key in _categoryIdentifierMap.Keys) {
                ApiIdentifierList identifierInGroup = _categoryIdentifierMap[key];
                ApiIdentifier identifier = identifierInGroup.Find(identifierName);

                if (identifier != null) {
                    category = key;
                    break;
                }
            }
            return category;
        }

        /// <summary>
        /// Is this string a cell reference
        /// </summary>
        /// <param name="text">String to test</param>
        /// <returns>true if a cell reference</returns>
        private bool isCellReference(string text) {
            // Only a leading = counts: =A1 is a reference and A1 is not, and null or empty text is
            // never one.
            return (!String.IsNullOrEmpty(text) && text.StartsWith("="));
        }

        /// <summary>
        /// Constructs and visually correctly positions a function button based on the passed parameters.
        /// </summary>
        /// <param name="referencedControl">Control to attach the button to.</param>
        /// <param name="category">The data identifier group that the control is associated with.</param>
        /// <param name="menuText">Text for the button indicating the nature of the controls contents.</param>
        /// <param name="tabIndex">The tab order for the control.</param>
        private void createReferenceButton(Control referencedControl, string category, string menuText, int tabIndex) {
            // Placed 5 pixels right of the control. Two entries link button and control in both
            // directions, e.g. for category InstrumentType: buttonRefInstrumentType to
            // combo_InstrumentType, and combo_InstrumentType_button to buttonRefInstrumentType.
            // Dictionary.Add throws on a repeated key, so each control can get only one button.
            Point point = referencedControl.Location;

            point.Offset(referencedControl.Width + 5, 0);

            ReferenceButton buttonRef = new ReferenceButton();

            buttonRef.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            buttonRef.AutoSize = true;
            buttonRef.CellRefBoxPrompt = "Please select a cell which contains a valid " + menuText.ToLower() + ".";
            buttonRef.CellRefBoxTitle = "Select " + menuText;
            buttonRef.CellReferenceMode = false;
            buttonRef.ControlsMenuText = menuText;
            buttonRef.Location = point;
            buttonRef.Name = "buttonRef" + category;
            buttonRef.Size = new Size(41, 23);
            buttonRef.TabIndex = tabIndex;
            buttonRef.CellReferenceChanged += new EventHandler<StringEventArgs>(buttonRef_CellReferenceChanged);
            buttonRef.ModeChanged += new EventHandler(buttonRef_ModeChanged);

            _referencedControls.Add(buttonRef.Name, referencedControl.Name);
            _referencedControls.Add(referencedControl.Name + "_button", buttonRef.Name);

            this.Controls.Add(buttonRef);
        }

        /// <summary>
        /// Constructs and visually correctly positions a text box that corresponds to a passed function parameter
        /// </summary>
        /// <param name="referencedControl">Control to attach the text box to.</param>
        /// <param name="category">The data identifier group that the control is associated with.</param>
        /// <param name="tabIndex">The tab order for the control.</param>
        private void createReferenceTextBox(Control referencedControl, string category, int tabIndex) {
            // The box copies the control's position, size, anchor and tab index and starts hidden,
            // so it covers the control exactly when shown. Names link both ways, as textBoxRef
            // plus the category and as the control name plus _text.
            Point referencedTextPoint = referencedControl.Location;

            TextBox buttonRefTextBox = new TextBox();

            buttonRefTextBox.Anchor = referencedControl.Anchor;
            buttonRefTextBox.Location = referencedTextPoint;
            buttonRefTextBox.Name = "textBoxRef" + category;
            buttonRefTextBox.Size = referencedControl.Size;
            buttonRefTextBox.TabIndex = referencedControl.TabIndex;
            buttonRefTextBox.Visible = false;
            buttonRefTextBox.ForeColor = AddinHelper.REFERENCE_COLOUR;

            _referencedControls.Add(buttonRefTextBox.Name, referencedControl.Name);
            _referencedControls.Add(referencedControl.Name + "_text", buttonRefTextBox.Name);

            this.Controls.Add(buttonRefTextBox);
        }

        /// <summary>
        /// Ensures that either a text box for cell reference or a combobox for data selection will be hidden or not hidden 
        /// depending on the state of the button.
        /// </summary>
        /// <param name="buttonRef">Button which controls toggle between a cell reference (read-onlytext box) and a combobox.</param>
        private void setCellReferenceMode(ReferenceButton buttonRef) {
            // The button's name leads to its list, and the list's name plus _text leads to the
            // overlay. Exactly one of the two is visible, the overlay while in reference mode.
            string comboBoxName = _referencedControls[buttonRef.Name.Replace("_button", "")];
            Control[] controls = Controls.Find(comboBoxName, false);

            if (controls.Length > 0) {
                Control comboBox = controls[0];
                string textBoxName = _referencedControls[comboBox.Name + "_text"];

                controls = Controls.Find(textBoxName, false);

                if (controls.Length > 0) {
                    TextBox text = controls[0] as TextBox;

                    text.Visible = buttonRef.CellReferenceMode;
                    comboBox.Visible = !buttonRef.CellReferenceMode;
                }
            }
        }

        /// <summary>
        /// Disables the 'OK' button if the identifier is not valid.
        /// </summary>
        private void setOkButtonState() {
            // Goes through the virtual isValidIdentifier, so the extra checks of a derived form
            // also govern OK; the identifier is rebuilt on every call.
            bool validId = isValidIdentifier(IdentifierResult);

            buttonOk.Enabled = validId;
        }

        /// <summary>
        /// Selects the value in the combobox which matches the passed value.
        /// </summary>
        /// <param name="comboBox">Combobox to adjust selection for.</param>
        /// <param name="selectedValue">Value to make selection for.</param>
        private void selectComboBoxValue(ComboBox comboBox, string selectedValue) {
            // Selects the first entry that matches case-insensitively, by Name for plain values or
            // by rank type for image entries; with no match or an empty value the selection stays
            // as it was.
            if (!String.IsNullOrEmpty(selectedValue)) {
                int itemCount = 0;
                string compareName = String.Empty;

                foreach (object item in comboBox.Items) {
                    if (item is ApiAvailableValue) {
                        compareName = (item as ApiAvailableValue).Name;
                    }
                    else if (item is ImageComboItem) {
                        compareName = ((item as ImageComboItem).Item as GenericRankDisplayItem).RankMaximum.RankType.ToString();
                    }

                    if (compareName.Equals(selectedValue, StringComparison.InvariantCultureIgnoreCase)) {
                        comboBox.SelectedIndex = itemCount;
                        return; // Done, exit.
                    }
                    itemCount++;
                }
            }
        }

        /// <summary>
        /// Selects the item in an image combobox based on matching passed display name.
        /// </summary>
        /// <param name="comboBox">Combobox to adjust selection for.</param>
        /// <param name="selectedValue">Value to make selection for.</param>
        private void selectImageComboBoxValue(ComboBox comboBox, string selectedValue) {
            // The loop requires every item to be an ApiAvailableValue; the first whose Name
            // matches case-insensitively is selected, and no match leaves the selection unchanged.
            if (!String.IsNullOrEmpty(selectedValue)) {
                int itemCount = 0;

                foreach (ApiAvailableValue item in comboBox.Items) {
                    if (item.Name.Equals(selectedValue, StringComparison.InvariantCultureIgnoreCase)) {
                        comboBox.SelectedIndex = itemCount;
                        return; // Done, exit.
                    }
                    itemCount++;
                }
            }
        }

        /// <summary>
        /// Populates passed combobox with values in passed Api available list. Attempts to select a value if
        /// passed selectedValue is non null.
        /// </summary>
        /// <param name="comboBox">Combobox to populate.</param>
        /// <param name="availableValues">Available Api values to populate with.</param>
        /// <param name="selectedValue">The item to be selected after list is populated.</param>
        private void populateComboBoxList(ComboBox comboBox, List<ApiAvailableValue> availableValues, string selectedValue) {
            // Every match sets the selection, so with duplicate names the last one wins. When none
            // matches, index 0 is selected, which needs a non-empty list; a null list adds and
            // selects nothing.
            bool itemSelected = false;

            if (availableValues != null) {
                foreach (ApiAvailableValue availableValue in availableValues) {
                    int itemIndex = comboBox.Items.Add(availableValue);

                    if ((!String.IsNullOrEmpty(selectedValue)) &&
                        availableValue.Name.Equals(selectedValue, StringComparison.InvariantCultureIgnoreCase)) {
                        comboBox.SelectedIndex = itemIndex;
                        itemSelected = true;
                    }
                }

                if (!itemSelected) {
                    comboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Populates the passed up/down control with values from a passed data identifier parameter.
        /// </summary>
        /// <param name="upDownControl">Up/down control to populate.</param>
        /// <param name="param">Data identifier parameter to populate control with.</param>
        private void populateUpDownStepper(NumericUpDownControl upDownControl, TalvelixFormulaParam param) {
            // A literal is converted with Convert.ToInt32, which throws FormatException on
            // non-numeric text. Negative values are ignored and larger ones are capped at Maximum,
            // e.g. 50 with a maximum of 20 gives 20. A non-literal value becomes the stepper's
            // cell reference.
            if ((param != null) && !String.IsNullOrEmpty(param.Value)) {
                if (param.IsLiteral) {
                    int value = System.Convert.ToInt32(param.Value);

                    if (value > -1) {
                        upDownControl.Value = Math.Min(upDownControl.Maximum, value);
                    }
                }
                else {
                    upDownControl.CellReference = param.Value;
                }
            }
        }

        /// <summary>
        /// Populates the passed image combobox with rank maximums.
        /// </summary>
        /// <param name="imageCombo">Image combobox to populate.</param>
        /// <param name="rankMaximums">Collection of rank maximum values to populate with.</param>
        /// <param name="rankType">Rank type parameter to select combobox item with.</param>
        private void populateRankTypesList(ImageCombo imageCombo, RankMaximumSet rankMaximums, TalvelixFormulaParam rankType) {
            // The None rank maximum, when found, is added first without an image. Then each rank
            // maximum not marked hidden and permitted for the current client type is added, with
            // an arrow image chosen by its TopBy or BottomBy prefix.
            bool itemSelected = false;
            RankMaximum noneRankMaximum = rankMaximums.findRankMaximum("None");

            ImageComboItem imageItem = null;

            if (noneRankMaximum != null) {
                imageItem = new ImageComboItem();
                imageItem.Item = new GenericRankDisplayItem(noneRankMaximum);
                imageCombo.Items.Add(imageItem);
            }

            string clientType = null;

            // Without shared data the client type stays null and is passed to ClientTypePermitted
            // as it is.
            if (AddinHelper.SharedData != null) {
                clientType = AddinHelper.SharedData.ClientType;
            }

            foreach (RankMaximum rankMaximum in rankMaximums.Values) {
                if (rankMaximum.Hidden.HasValue) {
                    if (rankMaximum.Hidden.Value) {
                        continue;
                    }
                }

                if (rankMaximum.ClientTypePermitted(clientType)) {
                    string value = rankMaximum.RankType;
                    Image image = null;

                    if (value.StartsWith(TOP_BY, StringComparison.InvariantCultureIgnoreCase)) {
                        image = Resources.up;
                    }
                    else if (value.StartsWith(BOTTOM_BY, StringComparison.InvariantCultureIgnoreCase)) {
                        image = Resources.down;
                    }

                    imageItem = new ImageComboItem();

                    GenericRankDisplayItem displayItem = new GenericRankDisplayItem(rankMaximum);

                    imageItem.Image = image;
                    imageItem.Item = displayItem;

                    int itemIndex = imageCombo.Items.Add(imageItem);

                    // Only a literal, non-empty rank type selects an entry; otherwise the first
                    // item is selected below, which is the None entry when one was added.
                    if (rankType != null && rankType.IsLiteral && !String.IsNullOrEmpty(rankType.Value) &&
                        value.Equals(rankType.Value, StringComparison.InvariantCultureIgnoreCase)) {
                        imageCombo.SelectedIndex = itemIndex;
                        itemSelected = true;
                    }
                }
            }

            if (!itemSelected && (imageCombo.Items.Count > 0)) {
                imageCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Gets initial off/on state for 'turn ranking off' check box.
        /// </summary>
        /// <returns>True - initial rank off state, false for rank on.</returns>
        private bool getInitialRankOnOffState() {
            // No preference option r present ... return existing rank optional state.
            return _rankOptional;
        }

        private void setRankOnOffState(CheckBox cb) {
            // Checked disables the linked stepper and, if present, the control named
            // imageCombo_RankType, and greys the latter's text. buildIdentifier skips disabled
            // controls, so both Rank and RankType drop out of the result. Nothing changes when the
            // stepper is not found.
            string controlName = _referencedControls[cb.Name];
            Control[] controls = Controls.Find(controlName, false);

            if (controls.Length > 0) {
                controls[0].Enabled = !cb.Checked;
                controls = Controls.Find("imageCombo_RankType", false);
                if (controls.Length > 0) {
                    controls[0].Enabled = !cb.Checked;

                    // Why is control greyed just because it's not enabled.
                    if (controls[0] is ComboBox) {
                        ComboBox cbox = controls[0] as ComboBox;

                        cbox.ForeColor = (cbox.Enabled ? Color.Black : Color.Gray);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed to Load by InitializeComponent; all setup happens in the constructor.
        /// </summary>
        private void GenericDataIdentifierForm_Load(object sender, EventArgs e) {
        }
    }
}
