/*
 * Extends a PropertyGrid with two toolbar buttons that switch between showing every property and
 * only those matching a given attribute, by adding or removing that attribute in
 * BrowsableAttributes. It also adds a context menu item that toggles password masking. Masking
 * works by reaching into the grid's private entry list with reflection: AttributeRewriter replaces
 * each PasswordPropertyTextAttribute in place using PasswordDisplayFilter. Every Refresh then runs
 * ApplyEntryFlags, which sets a flag bit on entries whose lowercase names are listed. Selection
 * changes reapply the filter, and value edits reapply the password setting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;


namespace SqlFunctions
{
    internal sealed class FilteredPropertyGrid : PropertyGrid
    {
        private ToolStripButton showRequiredButton = null;
        private ToolStripButton showAllButton = null;
        /// <summary>
        /// Stays null unless a non-null attribute is given and a ToolStrip is found; while null,
        /// ApplyFilter only refreshes.
        /// </summary>
        private Attribute requiredAttribute = null;
        private ToolStripMenuItem showPasswordMenuItem;
        private ContextMenuStrip passwordMenu;
        private AttributeRewriter attributeRewriter;
        private PasswordDisplayFilter passwordFilter;
        /// <summary>
        /// Must hold lowercase names, because ApplyEntryFlags lowercases only the entry side before
        /// comparing. Null or empty skips flagging.
        /// </summary>
        private List<string> flaggedPropertyNames;
        /// <summary>
        /// With no attribute the required filter has nothing to apply, so both buttons only change
        /// their checked marks.
        /// </summary>
        public FilteredPropertyGrid() : this(null)
        {
        }
        /// <summary>
        /// A new selection drops the required filter and applies it again to match the toolbar
        /// buttons.
        /// </summary>
        protected override void OnSelectedObjectsChanged(EventArgs e)
        {
            base.OnSelectedObjectsChanged(e);
            RemoveBrowsableAttribute(requiredAttribute);
            ApplyFilter();
        }
        public FilteredPropertyGrid(Attribute attribute) : this(attribute, null)
        {
        }
        /// <summary>
        /// Finds the grid's built-in ToolStrip among its child controls and adds the filter buttons
        /// and the password menu to it. Each item is inserted at index 0, so the final order is
        /// Show Required, Show All, the separator, then the original items. The password objects
        /// are created after the loop, which works because ApplyFilter does not touch them.
        /// </summary>
        public FilteredPropertyGrid(Attribute attribute, ResourceManager resources)
        {
            foreach (var control in Controls)
            {
                if (control is ToolStrip)
                {
                    ToolStrip toolStrip = control as ToolStrip;
                    var separator = new ToolStripSeparator();
                    toolStrip.Items.Insert(0, separator);
                    this.showAllButton = new ToolStripButton();
                    this.showAllButton.Text = GetResourceString(resources, "showAllButton.Text", "Show All");
                    this.showAllButton.ToolTipText = GetResourceString(resources, "showAllButton.ToolTipText", "Show All");
                    this.showAllButton.CheckOnClick = false;
                    // Show All starts checked, so the initial ApplyFilter leaves
                    // BrowsableAttributes unfiltered.
                    this.showAllButton.Checked = true;
                    this.showAllButton.Image = this.GetImage(resources, "ShowAllButton.png");
                    this.showAllButton.Click += this.FilterButton_Click;
                    this.showRequiredButton = new ToolStripButton();
                    this.showRequiredButton.Text = GetResourceString(resources, "showRequiredButton.Text", "Show Required");
                    this.showRequiredButton.ToolTipText = GetResourceString(resources, "showRequiredButton.ToolTipText", "Show Required");
                    this.showRequiredButton.CheckOnClick = false;
                    this.showRequiredButton.Checked = false;
                    this.showRequiredButton.Image = this.GetImage(resources, "ShowRequiredButton.png");
                    this.showRequiredButton.Click += this.FilterButton_Click;
                    toolStrip.Items.Insert(0, this.showAllButton);
                    toolStrip.Items.Insert(0, this.showRequiredButton);
                    if (attribute != null)
                    {
                        requiredAttribute = attribute;
                    }
                    showPasswordMenuItem = new ToolStripMenuItem();
                    passwordMenu = new ContextMenuStrip();
                    passwordMenu.Items.AddRange(new ToolStripItem[] {
                    this.showPasswordMenuItem});
                    passwordMenu.Name = "r";
                    passwordMenu.Size = new System.Drawing.Size(153, 48);
                    this.showPasswordMenuItem.Checked = false;
                    this.showPasswordMenuItem.CheckOnClick = true;
                    this.showPasswordMenuItem.Name = "showPaswordToolStripMenuItem";
                    this.showPasswordMenuItem.Size = new System.Drawing.Size(152, 22);
                    this.showPasswordMenuItem.Text = GetResourceString(resources, "showPaswordToolStripMenuItem.Text", "Show Password");
                    this.showPasswordMenuItem.Click += this.ShowPasswordMenuItem_Click;
                    // The password menu becomes the context menu of the whole grid, not of single
                    // entries.
                    this.ContextMenuStrip = passwordMenu;
                    this.ApplyFilter();
                }
            }
            passwordFilter = new PasswordDisplayFilter();
            this.attributeRewriter = new AttributeRewriter(this, passwordFilter);
        }
        /// <summary>
        /// Resizes each ToolStrip to its preferred size, measured with no constraint, before base
        /// layout positions the controls.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            foreach (var control in this.Controls)
            {
                if (control is ToolStrip)
                {
                    var toolStrip = control as ToolStrip;
                    {
                        toolStrip.Size = toolStrip.GetPreferredSize(Size.Empty);
                    }
                }
            }
            base.OnLayout(e);
        }
        /// <summary>
        /// Reapplies the menu's current password setting after each edit, rewriting the entries'
        /// attributes and refreshing again.
        /// </summary>
        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            base.OnPropertyValueChanged(e);
            this.SetShowPassword(showPasswordMenuItem.Checked);
        }
        /// <summary>
        /// Every refresh, including those from ApplyFilter and SetShowPassword, ends by reapplying
        /// the entry flags.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            this.ApplyEntryFlags();
        }
        /// <summary>
        /// Falls back to the default when there is no manager or the key returns null.
        /// </summary>
        private static string GetResourceString(ResourceManager resources, string name, string defaultValue)
        {
            string value = null;
            if (resources != null)
            {
                value = resources.GetString(name);
            }
            return value == null ? defaultValue : value;
        }
        /// <summary>
        /// Prefers an Image from the resource manager. Otherwise it loads a manifest resource whose
        /// name is exactly the given string from this class's assembly.
        /// </summary>
        private Image GetImage(ResourceManager resources, string name)
        {
            Image image;
            if (resources != null)
            {
                image = resources.GetObject(name) as Image;
                if (image != null)
                {
                    return image;
                }
            }
            return new Bitmap(this.GetType().Assembly.GetManifestResourceStream(name));
        }
        /// <summary>
        /// Makes the two buttons act as a pair. Clicking Show Required sets it checked and Show All
        /// to !true = false; clicking Show All does the reverse. Clicking the already checked
        /// button leaves both unchanged.
        /// </summary>
        private void FilterButton_Click(object sender, EventArgs e)
        {
            ToolStripButton button;
            if (sender is ToolStripButton)
            {
                button = sender as ToolStripButton;
                button.Checked = true;
                if (button.Equals(this.showRequiredButton))
                {
                    this.showAllButton.Checked = !this.showRequiredButton.Checked;
                }
                else
                {
                    this.showRequiredButton.Checked = !this.showAllButton.Checked;
                }
            }
            this.ApplyFilter();
        }
        private void ShowPasswordMenuItem_Click(object sender, EventArgs e)
        {
            this.SetShowPassword(this.showPasswordMenuItem.Checked);
        }
        /// <summary>
        /// The order matters: the filter flag must change before the entries are rewritten, and
        /// Refresh runs last to redraw them.
        /// </summary>
        private void SetShowPassword(bool showPassword)
        {
            this.passwordFilter.ShowPassword = showPassword;
            this.attributeRewriter.RewriteEntries();
            this.Refresh();
        }
        /// <summary>
        /// Adds the required attribute only when Show Required is checked and BrowsableAttributes
        /// does not already match it. It removes it only when unchecked and matching, so repeated
        /// calls do not stack copies. Focus moves to the toolbar, and the grid always refreshes.
        /// </summary>
        private void ApplyFilter()
        {
            if (showRequiredButton != null && requiredAttribute != null)
            {
                if (showRequiredButton.Checked && !BrowsableAttributes.Matches(requiredAttribute))
                {
                    AddBrowsableAttribute(requiredAttribute);
                }
                else
                {
                    if (!showRequiredButton.Checked && BrowsableAttributes.Matches(requiredAttribute))
                    {
                        RemoveBrowsableAttribute(requiredAttribute);
                    }
                }
                if (showRequiredButton.GetCurrentParent() != null)
                {
                    showRequiredButton.GetCurrentParent().Focus();
                }
            }
            this.Refresh();
        }
        /// <summary>
        /// Builds a new collection, since BrowsableAttributes is replaced as a whole. A collection
        /// of 1 becomes an array of 2 with the new attribute at index 1.
        /// </summary>
        private void AddBrowsableAttribute(Attribute attribute)
        {
            if (attribute == null)
            {
                return;
            }
            var attributes = new Attribute[BrowsableAttributes.Count + 1];
            BrowsableAttributes.CopyTo(attributes, 0);
            attributes[BrowsableAttributes.Count] = attribute;
            BrowsableAttributes = new AttributeCollection(attributes);
        }
        /// <summary>
        /// Removes every attribute of the same runtime type, not only an equal instance. Passing a
        /// CategoryAttribute drops any CategoryAttribute present, whatever its value.
        /// </summary>
        private void RemoveBrowsableAttribute(Attribute attribute)
        {
            if (attribute == null)
            {
                return;
            }
            var remaining = new List<Attribute>();
            foreach (Attribute existing in BrowsableAttributes)
            {
                if (!existing.GetType().Equals(attribute.GetType()))
                {
                    remaining.Add(existing);
                }
            }
            BrowsableAttributes = new AttributeCollection(remaining.ToArray());
        }
        /// <summary>
        /// Finds the child control whose type name is PropertyGridView; if several match, the last
        /// one wins. It calls that control's non-public parameterless GetAllGridEntries and ORs
        /// 0x400 into the non-public Flags of each listed entry. It then calls the view's
        /// Refresh(false) so the change is drawn.
        /// </summary>
        private void ApplyEntryFlags()
        {
            GridItemCollection entries = null;
            object gridView = null;
            foreach (var control in Controls)
            {
                if (control.GetType().Name.Equals("PropertyGridView"))
                {
                    gridView = control;
                }
            }

            if (gridView != null && flaggedPropertyNames != null && flaggedPropertyNames.Count > 0)
            {
                entries = (GridItemCollection)gridView.GetType().GetMethod("GetAllGridEntries",
                                                            BindingFlags.Instance | BindingFlags.NonPublic,
                                                            null,
                                                            new Type[0],
                                                            null).Invoke(gridView, null);
                if (entries != null)
                {
                    foreach (GridItem entry in entries)
                    {
                        if (entry.PropertyDescriptor != null &&
                            flaggedPropertyNames.Contains(entry.PropertyDescriptor.Name.ToLower()))
                        {
                            var flagsProperty = entry.GetType().GetProperty("Flags",
                                BindingFlags.Instance | BindingFlags.NonPublic);
                            int flags = (int)flagsProperty.GetValue(entry, null);
                            flagsProperty.SetValue(entry, flags | 0x400, null);
                        }
                    }
                }
                gridView.GetType().GetMethod("Refresh", new Type[] { typeof(bool) }).Invoke(gridView, new object[] { false });
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
    }
    /// <summary>
    /// Maps any PasswordPropertyTextAttribute to the shared No instance when ShowPassword is true
    /// and to Yes otherwise. Every other attribute is returned unchanged, so only masking is
    /// affected.
    /// </summary>
    internal sealed class PasswordDisplayFilter : IAttributeFilter
    {
        public bool ShowPassword = false;
        public PasswordDisplayFilter()
        {
            this.ShowPassword = false;
        }
        public Attribute FilterAttribute(Attribute attribute)
        {
            if (attribute is PasswordPropertyTextAttribute)
            {
                if (this.ShowPassword)
                {
                    return PasswordPropertyTextAttribute.No;
                }
                return PasswordPropertyTextAttribute.Yes;
            }
            return attribute;
        }
    }
    /// <summary>
    /// Applies an IAttributeFilter to the attributes of every entry the grid currently holds, by
    /// mutating the grid's private structures through reflection.
    /// </summary>
    internal sealed class AttributeRewriter
    {
        private PropertyGrid grid;
        private IAttributeFilter filter;
        public AttributeRewriter(PropertyGrid propertyGrid, IAttributeFilter attributeFilter)
        {
            this.grid = propertyGrid;
            this.filter = attributeFilter;
        }
        /// <summary>
        /// Reads PropertyGrid's private currentPropEntries field. It returns quietly if the field
        /// is absent or is not a collection, and any exception is swallowed, so a failure leaves
        /// the grid's attributes unchanged.
        /// </summary>
        public void RewriteEntries()
        {
            try
            {
                var entriesField = typeof(PropertyGrid).GetField("currentPropEntries",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                if (entriesField == null)
                {
                    return;
                }
                var entries = entriesField.GetValue(this.grid) as System.Collections.ICollection;
                if (entries == null)
                {
                    return;
                }
                this.RewriteCollection(entries);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Walks the entries depth first, rewriting each entry and then its non-public
        /// ChildCollection, so nested properties are filtered too.
        /// </summary>
        private void RewriteCollection(System.Collections.ICollection entries)
        {
            foreach (var entry in entries)
            {
                this.RewriteEntry(entry);
                var childProperty = entry.GetType().GetProperty("ChildCollection",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                if (childProperty == null)
                {
                    continue;
                }
                var getter = childProperty.GetGetMethod(true);
                if (getter == null)
                {
                    continue;
                }
                var children = getter.Invoke(entry, null) as System.Collections.ICollection;
                if (children != null)
                {
                    this.RewriteCollection(children);
                }
            }
        }
        /// <summary>
        /// Gets the entry's non-public Attributes collection and its private _attributes array,
        /// then overwrites that array element by element. Because the array is changed in place,
        /// anything already holding that AttributeCollection sees the filtered attributes. Any
        /// missing piece along the way ends the method without changes.
        /// </summary>
        private void RewriteEntry(object entry)
        {
            if (entry == null)
            {
                return;
            }
            var attributesProperty = entry.GetType().GetProperty("Attributes",
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (attributesProperty == null)
            {
                return;
            }
            var getter = attributesProperty.GetGetMethod(true);
            if (getter == null)
            {
                return;
            }
            var collection = getter.Invoke(entry, null) as AttributeCollection;
            if (collection == null)
            {
                return;
            }
            var attributesField = typeof(AttributeCollection).GetField("_attributes",
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (attributesField == null)
            {
                return;
            }
            var attributes = attributesField.GetValue(collection) as Attribute[];
            if (attributes == null)
            {
                return;
            }
            for (int index = 0; index < attributes.Length; index++)
            {
                if (this.filter == null)
                {
                    return;
                }
                var attribute = attributes[index];
                attributes[index] = this.filter.FilterAttribute(attribute);
            }
        }
    }
}
