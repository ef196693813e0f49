/*
 * A PropertyGrid that adds two toolbar buttons and a context menu. "Show Required" appends the
 * attribute given to the constructor to BrowsableAttributes, so the grid lists only properties
 * carrying it; "Show All" removes every attribute of that type again, and the two buttons stay
 * mutually exclusive. The "Show Password" menu item sets PasswordMaskFilter.ShowPassword, after
 * which PropertyEntryPatcher rewrites the attributes of the current grid entries and the grid is
 * refreshed. Every Refresh also runs RefreshPropertyGrid, which uses reflection on the grid's
 * internal view to set a flag on entries listed in m_flaggedProperties.
 */
namespace MongoDbProvider
{
    using Forms = System.Windows.Forms;
    using ResourceManager = System.Resources.ResourceManager;

    internal sealed class FilteredPropertyGrid : Forms::PropertyGrid
    {
        /// <summary>
        /// A context menu item with CheckOnClick. Its Checked state is the only source of the
        /// password visibility passed to Refresh(bool).
        /// </summary>
        Forms::ToolStripMenuItem m_showPasswordMenuItem;
        Forms::ContextMenuStrip m_contextMenu;
        /// <summary>
        /// Built at the end of the main constructor around m_passwordFilter, so both exist only
        /// once construction completes.
        /// </summary>
        PropertyEntryPatcher m_entryPatcher;
        PasswordMaskFilter m_passwordFilter;
        /// <summary>
        /// Names are compared against lowercased property descriptor names, so entries here must be
        /// lowercase to match.
        /// </summary>
        global::System.Collections.Generic.List<string> m_flaggedProperties;

        /// <summary>
        /// Chains to the main constructor with no filter attribute and no resource manager. The
        /// buttons then use their default texts, and ToggleView does no filtering.
        /// </summary>
        public FilteredPropertyGrid()
            : this((System.Attribute)null)
        {
        }

        protected override void OnSelectedObjectsChanged(System.EventArgs e)
        {
            base.OnSelectedObjectsChanged(e);

            // A new selection strips the filter attribute and then applies it again to match the
            // toolbar buttons.
            this.RemoveBrowsableAttribute(m_browsableAttribute);

            this.ToggleView();
        }

        /// <summary>
        /// Creates an instance of PropertyGrid using the specified browsable attributes.
        /// </summary>
        /// <param name="browsableAttributes">The attributes to match.</param>
        public FilteredPropertyGrid(
                     System.Attribute browsableAttributes)
            : this(browsableAttributes, null)
        {
        }

        /// <summary>
        /// Null until the constructor finds the grid's ToolStrip. ToggleView checks it, so the
        /// filter logic is skipped when no toolbar was found.
        /// </summary>
        private Forms::ToolStripButton m_showRequiredButton = null;
        private Forms::ToolStripButton m_showAllButton = null;
        /// <summary>
        /// The attribute the "Show Required" view filters on. It stays null when the constructor
        /// receives null, which disables filtering in ToggleView.
        /// </summary>
        private System.Attribute m_browsableAttribute = null;

        /// <summary>
        /// Creates an instance of PropertyGrid using the specified
        /// browsable attributes and resource manager.
        /// </summary>
        /// <param name="browsableAttributes">The attributes to match.</param>
        /// <param name="resourceManager">The resource manager.</param>
        public FilteredPropertyGrid(
                     System.Attribute browsableAttributes,
                     ResourceManager resourceManager)
        {
            // The base PropertyGrid constructor has already created its child controls, so this
            // loop finds the built-in ToolStrip and extends it.
            foreach (Forms::Control control in this.Controls)
            {
                // Only interested in toolstrip.
                if (control is Forms::ToolStrip)
                {
                    Forms::ToolStrip toolStrip = control as Forms::ToolStrip;

                    Forms::ToolStripSeparator toolStripSeparator = new Forms::ToolStripSeparator();

                    // Each insert goes to index 0. After the three inserts the order is Show
                    // Required, Show All, separator, then the grid's own buttons.
                    toolStrip.Items.Insert(0, toolStripSeparator);

                    this.m_showAllButton = new Forms::ToolStripButton();
                    this.m_showAllButton.Text = GetString(resourceManager, "showAllButton.Text", "Show All");
                    this.m_showAllButton.ToolTipText = GetString(resourceManager, "showAllButton.ToolTipText", "Show All");
                    this.m_showAllButton.CheckOnClick = false;
                    // Show All starts checked, so a new grid shows every property until the user
                    // picks Show Required.
                    this.m_showAllButton.Checked = true;
                    this.m_showAllButton.Image = GetAndValidateImage(resourceManager, "ShowAllButton.png");
                    this.m_showAllButton.Click += new System.EventHandler(OnShowModeButtonClick);

                    m_showRequiredButton = new Forms::ToolStripButton();
                    m_showRequiredButton.Text = GetString(resourceManager, "showRequiredButton.Text", "Show Required");
                    m_showRequiredButton.ToolTipText = GetString(resourceManager, "showRequiredButton.ToolTipText", "Show Required");
                    m_showRequiredButton.CheckOnClick = false;
                    m_showRequiredButton.Checked = false;
                    m_showRequiredButton.Image = GetAndValidateImage(resourceManager, "ShowRequiredButton.png");
                    m_showRequiredButton.Click += new System.EventHandler(OnShowModeButtonClick);

                    toolStrip.Items.Insert(0, this.m_showAllButton);
                    toolStrip.Items.Insert(0, m_showRequiredButton);

                    if (browsableAttributes != null)
                    {
                        this.m_browsableAttribute = browsableAttributes;
                    }
                    
                    m_showPasswordMenuItem = new Forms::ToolStripMenuItem();
                    m_contextMenu = new Forms::ContextMenuStrip();
                    m_contextMenu.Items.AddRange(new Forms::ToolStripItem[] { m_showPasswordMenuItem });
                    m_contextMenu.Name = "cmsSQLParameterValue";
                    m_contextMenu.Size = new System.Drawing.Size(153, 48);
                    m_showPasswordMenuItem.Checked = false;
                    m_showPasswordMenuItem.CheckOnClick = true;
                    m_showPasswordMenuItem.Name = "showPaswordToolStripMenuItem";
                    m_showPasswordMenuItem.Size = new System.Drawing.Size(152, 22);
                    m_showPasswordMenuItem.Text = GetString(resourceManager, "showPaswordToolStripMenuItem.Text", "Show Password");
                    m_showPasswordMenuItem.Click += new System.EventHandler(m_showPasswordMenuItem_Click);
                    this.ContextMenuStrip = m_contextMenu;

                    // Syncs the filter with the initial button states and refreshes.
                    // m_passwordFilter is not created yet, and this path does not use it.
                    this.ToggleView();
                }
            }

            m_passwordFilter = new PasswordMaskFilter();

            m_entryPatcher = new PropertyEntryPatcher(this, m_passwordFilter);
        }

        /// <summary>
        /// Resizes ToolStrip to prefered size.
        /// </summary>
        /// <param name="levent">The layout event args.</param>
        protected override void OnLayout(Forms::LayoutEventArgs levent)
        {
            foreach (Forms::Control control in this.Controls)
            {
                if (control is Forms::ToolStrip)
                {
                    Forms::ToolStrip toolStrip = control as Forms::ToolStrip;
                    // Sizes the ToolStrip to fit the added buttons before the base layout runs.
                    toolStrip.Size = toolStrip.GetPreferredSize(System.Drawing.Size.Empty);
                }
            }

            base.OnLayout(levent);
        }

        protected override void OnPropertyValueChanged(Forms::PropertyValueChangedEventArgs e)
        {
            base.OnPropertyValueChanged(e);

            // Re-applies the current password visibility after each edit through Refresh(bool).
            this.Refresh(m_showPasswordMenuItem.Checked);
        }

        /// <summary>
        /// Refreshes property grid.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            this.RefreshPropertyGrid();
        }

        private static string GetString(
                     ResourceManager resourceManager,
                     string key,
                     string defValue)
        {
            string value = null;
            if (resourceManager != null)
                value = resourceManager.GetString(key);
            // Falls back to defValue when there is no resource manager or the key is missing.
            string result = value == null ? defValue : value;
            return result;
        }

        private System.Drawing.Image GetAndValidateImage(
                     ResourceManager resourceManager,
                     string name)
        {
            if (resourceManager != null)
            {
                System.Drawing.Image result = resourceManager.GetObject(name) as System.Drawing.Image;
                if (result != null)
                    return result;
            }
            
            // The fallback reads a manifest resource with exactly this name from the assembly that
            // defines the grid's runtime type.
            return new System.Drawing.Bitmap(this.GetType().Assembly.GetManifestResourceStream(name));
        }

        private void OnShowModeButtonClick(
                     object sender,
                     System.EventArgs e)
        {
            Forms::ToolStripButton clickedButton;
            if (sender is Forms::ToolStripButton)
            {
                clickedButton = sender as Forms::ToolStripButton;
                // The clicked button is always checked and the other gets the opposite. Clicking
                // Show Required gives Show Required true and Show All false, and clicking an
                // already checked button changes nothing.
                clickedButton.Checked = true;
                if (clickedButton.Equals(m_showRequiredButton))
                {
                    m_showAllButton.Checked = !m_showRequiredButton.Checked;
                }
                else // showAll
                {
                    m_showRequiredButton.Checked = !m_showAllButton.Checked;
                }
            }
            // ToggleView then adds or removes the filter attribute to match the new button states.
            this.ToggleView();
        }

        private void m_showPasswordMenuItem_Click(
                     object sender, 
                     System.EventArgs e)
        {
            this.Refresh(m_showPasswordMenuItem.Checked);
        }

        /// <summary>
        /// Applies the password visibility and refreshes the grid.
        /// </summary>
        /// <param name="value">True to show passwords.</param>
        private void Refresh(bool value)
        {
            // Order matters: the filter must hold the new flag before RefreshEntries maps the
            // attributes, and the grid is repainted last.
            m_passwordFilter.ShowPassword = value;
            m_entryPatcher.RefreshEntries();
            // Resolves to the parameterless override, which also runs RefreshPropertyGrid.
            Refresh();
        }

        private void ToggleView()
        {
            if ((m_showRequiredButton != null) && (m_browsableAttribute != null))
            {
                // Matches guards both directions, so the attribute is never added twice and
                // removal runs only when it is present.
                if (m_showRequiredButton.Checked && !BrowsableAttributes.Matches(m_browsableAttribute))
                {
                    AddBrowsableAttribute(m_browsableAttribute);
                }
                else if (!m_showRequiredButton.Checked && BrowsableAttributes.Matches(m_browsableAttribute))
                {
                    this.RemoveBrowsableAttribute(m_browsableAttribute);
                }

                if (m_showRequiredButton.GetCurrentParent() != null)
                {
                    m_showRequiredButton.GetCurrentParent().Focus();
                }
            }

            // Refreshes even when filtering is disabled, so every button click repaints the grid.
            Refresh();
        }

        /// <summary>
        /// Adds the attribute to the browsable attributes.
        /// </summary>
        private void AddBrowsableAttribute(System.Attribute attribute)
        {
            if (attribute == null)
                return ;
            // Modify the BrowsableAttributes collection...

            System.Attribute[] attributes = new System.Attribute[BrowsableAttributes.Count + 1];

            // Copies the current attributes into an array one slot larger. With two attributes the
            // array has three, and the new one lands at index 2.
            BrowsableAttributes.CopyTo(attributes, 0);
            attributes[BrowsableAttributes.Count] = attribute;
            // Assigns a new collection rather than modifying the existing one in place.
            BrowsableAttributes = new System.ComponentModel.AttributeCollection(attributes);
        }

        /// <summary>
        /// Removes attributes of the given attribute's type from the browsable attributes.
        /// </summary>
        private void RemoveBrowsableAttribute(System.Attribute attribute)
        {
            if (attribute == null)
                return ;
            global::System.Collections.Generic.List<System.Attribute> attributes = new global::System.Collections.Generic.List<System.Attribute>();
            foreach (System.Attribute current in BrowsableAttributes)
            {
                // Removal is by type, so every attribute of the same type goes, even one with a
                // different value.
                if (!current.GetType().Equals(attribute.GetType()))
                {
                    attributes.Add(current);
                }
            }

            BrowsableAttributes = new System.ComponentModel.AttributeCollection(attributes.ToArray());
        }

        /// <summary>
        /// Flags the listed grid entries and refreshes the grid view.
        /// </summary>
        private void RefreshPropertyGrid()
        {
            Forms::GridItemCollection gridItemCollection = null;
            object obj = null;
            foreach (Forms::Control control in Controls)
            {
                // The view is found by its type name. If several controls match, the last one
                // wins.
                if (control.GetType().Name.Equals("PropertyGridView"))
                {
                    obj = control;
                }
            }
            if (((obj != null) && (m_flaggedProperties != null)) && (m_flaggedProperties.Count > 0))
            {
                // Calls the view's nonpublic parameterless GetAllGridEntries by reflection to
                // reach its entries.
                gridItemCollection = (Forms::GridItemCollection)obj.GetType().GetMethod("GetAllGridEntries", global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[0], null).Invoke(obj, null);
                if (gridItemCollection != null)
                {
                    foreach (Forms::GridItem gridItem in gridItemCollection)
                    {
                        if ((gridItem.PropertyDescriptor != null) && m_flaggedProperties.Contains(gridItem.PropertyDescriptor.Name.ToLower()))
                        {
                            global::System.Reflection.PropertyInfo property = gridItem.GetType().GetProperty("Flags", global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance);
                            int num = (int)property.GetValue(gridItem, null);
                            // ORs 1024 into the entry's nonpublic Flags value and keeps its other
                            // bits.
                            property.SetValue(gridItem, num | 1024, null);
                        }
                    }
                }
                
                // The view's Refresh(bool) is invoked with false only inside this branch, so
                // nothing extra runs when no entries are flagged.
                obj.GetType().GetMethod("Refresh", new global::System.Type[] { typeof(bool) }).Invoke(obj, new object[] { false });
            }
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
    }
}
