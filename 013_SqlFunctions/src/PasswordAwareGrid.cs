/*
 * Extends the property grid with two toolbar buttons and a context menu item. The buttons switch
 * between all properties and only those carrying a given required attribute. The menu item toggles
 * password masking. The buttons drive UpdateRequiredFilter, which adds or removes that attribute
 * in BrowsableAttributes and then refreshes. The menu item sets the shared PasswordAttributeFilter
 * flag, and PropertyGridRefresher pushes that filter into the grid's current entries before a
 * refresh. The filter and refresher are created last in the constructor, so no call made earlier
 * may reach ApplyPasswordVisibility.
 */
namespace SqlFunctions {
	internal sealed class PasswordAwareGrid : System.Windows.Forms.PropertyGrid {
		private System.Windows.Forms.ToolStripMenuItem showPasswordMenuItem;

		private System.Windows.Forms.ContextMenuStrip passwordContextMenu;

		private PropertyGridRefresher refresher;

		private PasswordAttributeFilter passwordFilter;

		/// <summary>
		/// Lower-cased property names matched by RefreshGridEntries; while this is null or empty,
		/// that method does nothing.
		/// </summary>
		private System.Collections.Generic.List<string> hiddenPropertyNames;

		public PasswordAwareGrid()
			: this((System.Attribute)null) {
		}

		/// <summary>
		/// A new selection drops the required filter and applies it again to match the toolbar
		/// buttons.
		/// </summary>
		protected override void OnSelectedObjectsChanged(System.EventArgs e) {
			base.OnSelectedObjectsChanged(e);
			// Removal matches by type, so every attribute of that type leaves the collection.
			// UpdateRequiredFilter then adds it back only if Show Required is checked.
			RemoveBrowsableAttribute(requiredAttribute);
			UpdateRequiredFilter();
		}

		public PasswordAwareGrid(System.Attribute requiredAttribute)
			: this(requiredAttribute, (System.Resources.ResourceManager)null) {
		}

		private System.Windows.Forms.ToolStripButton showRequiredButton = null;

		private System.Windows.Forms.ToolStripButton showAllButton = null;

		/// <summary>
		/// Stays null when no attribute is given. UpdateRequiredFilter then only refreshes, and the
		/// add and remove helpers do nothing.
		/// </summary>
		private System.Attribute requiredAttribute = null;

		public PasswordAwareGrid(System.Attribute requiredAttribute, System.Resources.ResourceManager resources) {
			// Only a ToolStrip child gets the buttons and the context menu. Without a toolbar, the
			// button fields stay null and only the password filter is set up.
			foreach (System.Windows.Forms.Control current in Controls) {
				if (current is System.Windows.Forms.ToolStrip) {
					System.Windows.Forms.ToolStrip toolStrip = current as System.Windows.Forms.ToolStrip;
					System.Windows.Forms.ToolStripSeparator value = new System.Windows.Forms.ToolStripSeparator();
					// Each item goes in at index 0, so the final order is Show Required, Show All,
					// the separator, then the stock items.
					toolStrip.Items.Insert(0, value);
					showAllButton = new System.Windows.Forms.ToolStripButton();
					showAllButton.Text = GetResourceString(resources, "showAllButton.Text", "Show All");
					showAllButton.ToolTipText = GetResourceString(resources, "showAllButton.ToolTipText", "Show All");
					showAllButton.CheckOnClick = false;
					// Show All starts checked, which matches a filter that has not added the
					// required attribute.
					showAllButton.Checked = true;
					showAllButton.Image = GetResourceImage(resources, "ShowAllButton.png");
					showAllButton.Click += OnFilterButtonClick;
					showRequiredButton = new System.Windows.Forms.ToolStripButton();
					showRequiredButton.Text = GetResourceString(resources, "showRequiredButton.Text", "Show Required");
					showRequiredButton.ToolTipText = GetResourceString(resources, "showRequiredButton.ToolTipText", "Show Required");
					showRequiredButton.CheckOnClick = false;
					showRequiredButton.Checked = false;
					showRequiredButton.Image = GetResourceImage(resources, "ShowRequiredButton.png");
					showRequiredButton.Click += OnFilterButtonClick;
					toolStrip.Items.Insert(0, showAllButton);
					toolStrip.Items.Insert(0, showRequiredButton);
					if (requiredAttribute != null) {
						this.requiredAttribute = requiredAttribute;
					}
					showPasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
					passwordContextMenu = new System.Windows.Forms.ContextMenuStrip();
					passwordContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[1]
					{
						showPasswordMenuItem
					});
					passwordContextMenu.Name = "e";
					passwordContextMenu.Size = new System.Drawing.Size(153, 48);
					showPasswordMenuItem.Checked = false;
					showPasswordMenuItem.CheckOnClick = true;
					showPasswordMenuItem.Name = "showPaswordToolStripMenuItem";
					showPasswordMenuItem.Size = new System.Drawing.Size(152, 22);
					showPasswordMenuItem.Text = GetResourceString(resources, "showPaswordToolStripMenuItem.Text", "Show Password");
					showPasswordMenuItem.Click += OnShowPasswordClick;
					// The grid's own context menu is replaced by one holding only the password
					// item.
					ContextMenuStrip = passwordContextMenu;
					// Brings the filter in line with the initial button states. With Show Required
					// unchecked, the required attribute stays out.
					UpdateRequiredFilter();
				}
			}
			// Created after the loop, so the Refresh reached from UpdateRequiredFilter inside it
			// must not depend on these.
			passwordFilter = new PasswordAttributeFilter();
			refresher = new PropertyGridRefresher(this, passwordFilter);
		}

		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e) {
			foreach (System.Windows.Forms.Control current in Controls) {
				if (current is System.Windows.Forms.ToolStrip) {
					System.Windows.Forms.ToolStrip toolStrip = current as System.Windows.Forms.ToolStrip;
					// Sizing the toolbar to its preferred size gives the added buttons room before
					// the base layout runs.
					toolStrip.Size = toolStrip.GetPreferredSize(System.Drawing.Size.Empty);
				}
			}
			base.OnLayout(e);
		}

		protected override void OnPropertyValueChanged(System.Windows.Forms.PropertyValueChangedEventArgs e) {
			base.OnPropertyValueChanged(e);
			// Every edit reapplies the menu's current password state to the entries and refreshes
			// the grid.
			ApplyPasswordVisibility(showPasswordMenuItem.Checked);
		}

		public override void Refresh() {
			base.Refresh();
			// The base refresh runs first, then flags for hidden names are set on the rebuilt
			// entries.
			RefreshGridEntries();
		}

		private static string GetResourceString(System.Resources.ResourceManager resources, string name, string defaultValue) {
			string text = null;
			if (resources != null) {
				text = resources.GetString(name);
			}
			// A null manager and a missing key both fall back to the default text.
			string result = (text == null) ? defaultValue : text;
			return result;
		}

		private System.Drawing.Image GetResourceImage(System.Resources.ResourceManager resources, string name) {
			if (resources != null) {
				System.Drawing.Image image = resources.GetObject(name) as System.Drawing.Image;
				if (image != null) {
					System.Drawing.Image result = image;
					return result;
				}
			}
			// Without a matching image in the manager, the same name is looked up among this
			// assembly's embedded resources.
			return new System.Drawing.Bitmap(GetType().Assembly.GetManifestResourceStream(name));
		}

		private void OnFilterButtonClick(object sender, System.EventArgs e) {
			if (sender is System.Windows.Forms.ToolStripButton) {
				System.Windows.Forms.ToolStripButton toolStripButton = sender as System.Windows.Forms.ToolStripButton;
				// The clicked button is always checked and the other takes the opposite state.
				// Clicking Show Required leaves Required checked and All unchecked, and the
				// reverse holds for Show All.
				toolStripButton.Checked = true;
				if (toolStripButton.Equals(showRequiredButton)) {
					showAllButton.Checked = !showRequiredButton.Checked;
				} else {
					showRequiredButton.Checked = !showAllButton.Checked;
				}
			}
			UpdateRequiredFilter();
		}

		private void OnShowPasswordClick(object sender, System.EventArgs e) {
			ApplyPasswordVisibility(showPasswordMenuItem.Checked);
		}

		private void ApplyPasswordVisibility(bool showPassword) {
			// A checked menu item sets the flag to true, which the filter turns into
			// PasswordPropertyTextAttribute.No.
			passwordFilter.IsPasswordHidden = showPassword;
			// Entries are rewritten before Refresh, so the redraw uses the swapped attributes.
			refresher.FilterCurrentEntries();
			Refresh();
		}

		private void UpdateRequiredFilter() {
			if (showRequiredButton != null && requiredAttribute != null) {
				// Matches keeps the attribute from being added twice or removed when absent. With
				// Required checked and the attribute absent, it is added; with Required unchecked
				// and the attribute present, it is removed.
				if (showRequiredButton.Checked && !BrowsableAttributes.Matches(requiredAttribute)) {
					AddBrowsableAttribute(requiredAttribute);
				} else if (!showRequiredButton.Checked && BrowsableAttributes.Matches(requiredAttribute)) {
					RemoveBrowsableAttribute(requiredAttribute);
				}
				if (showRequiredButton.GetCurrentParent() != null) {
					// Focus moves to the toolbar after a filter change.
					showRequiredButton.GetCurrentParent().Focus();
				}
			}
			// Runs even without a required attribute or toolbar, so a plain refresh still happens.
			Refresh();
		}

		private void AddBrowsableAttribute(System.Attribute attribute) {
			if (attribute != null) {
				// AttributeCollection cannot be added to in place, so a copy one slot longer is
				// built and assigned. Two existing attributes give an array of three with the new
				// one last.
				System.Attribute[] array = new System.Attribute[BrowsableAttributes.Count + 1];
				BrowsableAttributes.CopyTo(array, 0);
				array[BrowsableAttributes.Count] = attribute;
				BrowsableAttributes = new System.ComponentModel.AttributeCollection(array);
			}
		}

		private void RemoveBrowsableAttribute(System.Attribute attribute) {
			if (attribute != null) {
				System.Collections.Generic.List<System.Attribute> list = new System.Collections.Generic.List<System.Attribute>();
				foreach (System.Attribute item in BrowsableAttributes) {
					if (!item.GetType().Equals(attribute.GetType())) {
						list.Add(item);
					}
				}
				BrowsableAttributes = new System.ComponentModel.AttributeCollection(list.ToArray());
			}
		}

		private void RefreshGridEntries() {
			System.Windows.Forms.GridItemCollection gridItemCollection = null;
			object obj = null;
			foreach (System.Windows.Forms.Control current in Controls) {
				// The view control is found by its type name. If none is found, or no hidden names
				// are set, nothing happens.
				if (current.GetType().Name.Equals("PropertyGridView")) {
					obj = current;
				}
			}
			if (obj != null && hiddenPropertyNames != null && hiddenPropertyNames.Count > 0) {
				// A non-public, parameterless GetAllGridEntries on the view supplies every entry.
				gridItemCollection = ((System.Windows.Forms.GridItemCollection)obj.GetType().GetMethod("GetAllGridEntries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new System.Type[0], null).Invoke(obj, null));
				if (gridItemCollection != null) {
					foreach (System.Windows.Forms.GridItem current2 in gridItemCollection) {
						// Names are compared in lower case, so the list must hold lower-cased
						// names.
						if (current2.PropertyDescriptor != null && hiddenPropertyNames.Contains(current2.PropertyDescriptor.Name.ToLower())) {
							System.Reflection.PropertyInfo property = current2.GetType().GetProperty("Flags", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
							int num = (int)property.GetValue(current2, null);
							// The bit is ORed in, so the entry's other flag bits are kept.
							property.SetValue(current2, num | 1024, null);
						}
					}
				}
				System.Type type = obj.GetType();
				string text = "Refresh";
				System.Type[] array = new System.Type[1];
				array[0] = typeof(bool);
				System.Reflection.MethodInfo method = type.GetMethod(text, array);
				object obj2 = obj;
				object[] array2 = new object[1];
				array2[0] = false;
				// Once the flags are set, the view's Refresh(bool) is invoked with false.
				method.Invoke(obj2, array2);
			}
		}

		protected override void OnVisibleChanged(System.EventArgs e) {
			base.OnVisibleChanged(e);
		}
	}
}
