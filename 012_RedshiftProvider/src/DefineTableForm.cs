/*
 * Builds a modal dialog where the user picks one of the loaded procedures, fills in its parameters
 * and runs it to define a new table. On load, the form shows a single procedure's parameters
 * directly, or a combo box whose selection rebuilds the parameter panel. Each input control's Tag
 * holds its label, parameter name and required flag, and the Create handler reads these back.
 * Create checks the required inputs, packs the values into a TableDefinitionArgs and passes it to
 * a nested progress dialog. That dialog runs the work on a background thread and pushes state to
 * the UI through Invoke. The form closes with OK only when the progress dialog returns OK and the
 * args report success.
 */
using RedshiftProvider;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Threading;
using System.Security.Principal;

#pragma warning disable CS0108, CS0219, CS0693, CS0168, CS0169
namespace RedshiftProvider
{
	internal class DefineTableForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label titleLabel;

		private System.Windows.Forms.Panel inputPanel;

		private System.Windows.Forms.Panel buttonPanel;

		private System.Windows.Forms.Label schemaTypeLabel;

		private System.Windows.Forms.ComboBox procedureComboBox;

		private System.Windows.Forms.GroupBox parameterGroupBox;

		private System.Windows.Forms.Panel parameterPanel;

		private System.Windows.Forms.Button cancelButton;

		private System.Windows.Forms.Button createButton;

		/// <summary>
		/// Candidate procedures. The count decides on load whether an error, a direct parameter
		/// view or a selector is shown.
		/// </summary>
		private List<RedshiftProvider.Procedure> procedures;

		/// <summary>
		/// Form height computed the first time each procedure's parameters were shown. It is reused
		/// so that switching back to that procedure does not grow the form again.
		/// </summary>
		private Dictionary<RedshiftProvider.Procedure, int> formHeights;

		/// <summary>
		/// Input controls for the current procedure only. The list is cleared on every rebuild and
		/// walked by OnCreateClick in creation order.
		/// </summary>
		private List<System.Windows.Forms.Control> inputControls;

		private RedshiftProvider.Procedure selectedProcedure;

		/// <summary>
		/// One progress dialog is created with the form and reused for every Create click, so its
		/// fields carry over between runs.
		/// </summary>
		private RedshiftProvider.DefineTableForm.ProgressForm progressForm;

		/// <summary>
		/// Created lazily by GetResourceManager, whose first caller is the static constructor.
		/// </summary>
		private static ResourceManager resourceManager;

		private static string TitleKey;

		private static string SchemaTypeKey;

		private static string ParameterKey;

		private static string InfoTitleKey;

		private static string InfoSuccessKey;

		private static string InfoSuccessSchemaAtKey;

		private static string ErrorTitleKey;

		private static string ProcRequiredKey;

		private static string ParameterRequiredKey;

		private static string CancelKey;

		private static string CreateKey;

		/// <summary>
		/// Localized strings are read once in the static constructor, before any instance's
		/// InitializeComponent uses them for the button and title text.
		/// </summary>
		private static string TitleText;

		private static string SchemaTypeText;

		private static string ParameterText;

		private static string InfoTitleText;

		private static string InfoSuccessText;

		private static string InfoSuccessSchemaAtText;

		private static string ErrorTitleText;

		private static string ProcRequiredText;

		private static string ParameterRequiredText;

		private static string CancelText;

		private static string CreateText;

		/// <summary>
		/// System vertical scroll bar width. It is subtracted from text box widths when the
		/// parameter count suggests the panel will scroll.
		/// </summary>
		private static int ScrollBarWidth;

		public DefineTableForm()
		{
			// Designer setup runs first. The working collections are created afterwards because
			// InitializeComponent does not touch them.
			this.InitializeComponent();
			this.progressForm = new RedshiftProvider.DefineTableForm.ProgressForm();
			this.procedures = new List<RedshiftProvider.Procedure>();
			this.formHeights = new Dictionary<RedshiftProvider.Procedure, int>();
			this.inputControls = new List<System.Windows.Forms.Control>();
			this.selectedProcedure = null;
		}

		protected override void Dispose(bool b)
		{
			// The component container is disposed only on an explicit dispose while a container
			// exists; finalizer-driven calls skip it.
			bool c = !b || this.components == null;
			if (!c)
			{
				this.components.Dispose();
			}
			base.Dispose(b);
		}

		/// <summary>
		/// Builds the fixed frame: a title label, an input panel that ShowProcedureSelector and
		/// ShowParameters fill at runtime, and a bottom button panel. Create is the accept button
		/// and Cancel the cancel button, so Enter and Escape trigger them.
		/// </summary>
		private void InitializeComponent()
		{
			this.titleLabel = new System.Windows.Forms.Label();
			this.inputPanel = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.createButton = new System.Windows.Forms.Button();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.buttonPanel.SuspendLayout();
			base.SuspendLayout();
			this.titleLabel.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom);
			this.titleLabel.Location = new System.Drawing.Point(12, 9);
			this.titleLabel.Name = "TXT_TITLE";
			this.titleLabel.Size = new System.Drawing.Size(487, 0);
			this.titleLabel.TabIndex = 24;
			this.inputPanel.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom);
			this.inputPanel.Location = new System.Drawing.Point(12, 23);
			this.inputPanel.Name = "pnInput";
			this.inputPanel.Size = new System.Drawing.Size(487, 82);
			this.inputPanel.TabIndex = 25;
			this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(412, 5);
			this.cancelButton.Name = "btCancel";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 29;
			this.cancelButton.Text = RedshiftProvider.DefineTableForm.CancelText;
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
			this.createButton.Anchor = (System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
			this.createButton.Location = new System.Drawing.Point(331, 5);
			this.createButton.Name = "btCreate";
			this.createButton.Size = new System.Drawing.Size(75, 23);
			this.createButton.TabIndex = 28;
			this.createButton.Text = RedshiftProvider.DefineTableForm.CreateText;
			this.createButton.UseVisualStyleBackColor = true;
			this.createButton.Click += new System.EventHandler(this.OnCreateClick);
			this.buttonPanel.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom);
			this.buttonPanel.Controls.Add(this.createButton);
			this.buttonPanel.Controls.Add(this.cancelButton);
			this.buttonPanel.Location = new System.Drawing.Point(12, 103);
			this.buttonPanel.Name = "pnButtons";
			this.buttonPanel.Size = new System.Drawing.Size(487, 28);
			this.buttonPanel.TabIndex = 30;
			base.AcceptButton = this.createButton;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = this.cancelButton;
			base.ClientSize = new System.Drawing.Size(511, 143);
			base.Controls.Add(this.buttonPanel);
			base.Controls.Add(this.inputPanel);
			base.Controls.Add(this.titleLabel);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "DefineNewTableForm";
			base.ShowIcon = false;
			base.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = RedshiftProvider.DefineTableForm.InfoTitleText;
			base.Load += new System.EventHandler(this.OnFormLoad);
			this.buttonPanel.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		[global::System.Runtime.CompilerServices.SpecialName]
		internal static ResourceManager GetResourceManager()
		{
			ResourceManager result;
			bool c = RedshiftProvider.DefineTableForm.resourceManager == null;
			if (c)
			{
				// The base name "DefineNewTableForm" is resolved against the embedded resources of
				// this assembly.
				RedshiftProvider.DefineTableForm.resourceManager = new ResourceManager("DefineNewTableForm", typeof(RedshiftProvider.DefineTableForm).Assembly);
			}
			result = RedshiftProvider.DefineTableForm.resourceManager;
			return result;
		}

		private void OnFormLoad(object b, System.EventArgs c)
		{
			System.Drawing.Graphics graphics = this.CreateGraphics();
			try
			{
				this.Width = 511;
				this.titleLabel.Text = RedshiftProvider.DefineTableForm.TitleText;
				// With no procedures, the Load handler raises an error before any input is built.
				bool m = this.procedures.Count == 0;
				if (m)
				{
					throw RedshiftProvider.ErrorFactory.g("procedure", "No procedure to create the schema was found.", new object[0]);
				}
				m = (this.procedures.Count == 1);
				// A single procedure skips the selector and goes straight to its parameters.
				if (m)
				{
					this.selectedProcedure = this.procedures[0];
					this.ShowParameters();
				}
				else
				{
					m = (this.procedures.Count > 1);
					if (m)
					{
						this.ShowProcedureSelector();
						m = (this.procedureComboBox.Items.Count > 0);
						if (m)
						{
							// Setting the index raises SelectedIndexChanged, which runs
							// OnProcedureSelected and so builds the first procedure's parameter
							// panel.
							this.procedureComboBox.SelectedIndex = 0;
						}
					}
				}
			}
			finally
			{
				bool m = graphics != null;
				if (m)
				{
					((System.IDisposable)graphics).Dispose();
				}
			}
		}

		private void ShowProcedureSelector()
		{
			// The label and combo box are created only once and added to the input panel. Later
			// calls just reposition them.
			bool m = this.schemaTypeLabel == null;
			if (m)
			{
				this.schemaTypeLabel = new System.Windows.Forms.Label();
				this.schemaTypeLabel.Text = RedshiftProvider.DefineTableForm.SchemaTypeText;
				this.inputPanel.Controls.Add(this.schemaTypeLabel);
			}
			this.schemaTypeLabel.Location = new System.Drawing.Point(0, 15);
			this.schemaTypeLabel.Size = this.schemaTypeLabel.PreferredSize;
			m = (this.procedureComboBox == null);
			if (m)
			{
				this.procedureComboBox = new System.Windows.Forms.ComboBox();
				this.procedureComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.procedureComboBox.SelectedIndexChanged += new System.EventHandler(this.OnProcedureSelected);
				this.inputPanel.Controls.Add(this.procedureComboBox);
			}
			// The combo box starts 12 pixels right of the label's right edge. If that pushes it
			// past the panel's right edge, it is narrowed by the overflow.
			this.procedureComboBox.Location = new System.Drawing.Point(this.schemaTypeLabel.Right + 12, 12);
			m = (this.procedureComboBox.Right > this.inputPanel.Width);
			if (m)
			{
				this.procedureComboBox.Width -= this.procedureComboBox.Right - this.inputPanel.Width;
			}
			float height = 0f;
			System.Drawing.Graphics graphics = this.CreateGraphics();
			try
			{
				foreach (RedshiftProvider.Procedure current in this.procedures)
				{
					this.procedureComboBox.Items.Add(current);
					height = (float)global::System.Math.Max(height, graphics.MeasureString(current.ToString(), this.procedureComboBox.Font).Width);
				}
				// The final width is the widest measured procedure text rounded up plus 25 pixels,
				// so 143.2 becomes 144 + 25 = 169. This replaces any narrowing done above.
				this.procedureComboBox.Width = (int)global::System.Math.Ceiling(height) + 25;
			}
			finally
			{
				m = graphics != null;
				if (m)
				{
					((System.IDisposable)graphics).Dispose();
				}
			}
		}

		/// <summary>
		/// Rebuilds the parameter group for selectedProcedure, which the callers set first. The
		/// first call creates the group box, its auto-scrolling host panel and the auto-sized inner
		/// panel. Later calls clear the inner panel and fill it again.
		/// </summary>
		private void ShowParameters()
		{
			RedshiftProvider.Procedure procedure = this.selectedProcedure;
			try
			{
				base.SuspendLayout();
				bool m = this.parameterGroupBox == null;
				if (m)
				{
					this.parameterPanel = new System.Windows.Forms.Panel();
					this.parameterPanel.AutoSize = true;
					this.parameterPanel.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top);
					System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
					panel.AutoScroll = true;
					panel.Dock = System.Windows.Forms.DockStyle.Fill;
					this.parameterGroupBox = new System.Windows.Forms.GroupBox();
					this.parameterGroupBox.Text = RedshiftProvider.DefineTableForm.ParameterText;
					this.parameterGroupBox.Padding = new System.Windows.Forms.Padding(3, 3, 1, 3);
					this.parameterGroupBox.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom);
					panel.Controls.Add(this.parameterPanel);
					this.parameterGroupBox.Controls.Add(panel);
					this.inputPanel.Controls.Add(this.parameterGroupBox);
				}
				else
				{
					this.parameterPanel.Controls.Clear();
				}
				this.inputControls.Clear();
				// The group box starts 12 pixels below the selector label, or at 12 when there is
				// no selector, and fills the input panel less a 12-pixel bottom margin. With the
				// designer height of 82 and no selector, that gives y 12 and height 58.
				int num = ((this.schemaTypeLabel == null) ? 0 : this.schemaTypeLabel.Bottom) + 12;
				int num2 = this.inputPanel.Height - num - 12;
				this.parameterGroupBox.Location = new System.Drawing.Point(0, num);
				this.parameterGroupBox.Size = new System.Drawing.Size(this.inputPanel.Width, num2);
				this.parameterPanel.Width = this.inputPanel.Width;
				// The group is hidden while its controls are added and shown again once the form
				// height is settled.
				this.parameterGroupBox.Visible = false;
				// num3 is the running y position inside the parameter panel. AddParameterControl
				// advances it through its ref parameter, and this loop adds a 3-pixel gap after
				// each parameter.
				int num3 = 3;
				int num4 = procedure.GetParameterCount();
				bool flag = false;
				// More than 8 parameters are treated as needing a vertical scroll bar, so text
				// boxes are narrowed by its width.
				m = (num4 > 8);
				if (m)
				{
					flag = true;
				}
				int i = 0;
				while (i < num4)
				{
					this.AddParameterControl(ref num3, procedure.GetParameterName(i), procedure.GetParameterOptions(i), procedure.GetDefaultValue(i), procedure.GetTooltip(i), procedure.IsRequired(i), flag);
					num3 += 3;
					i++;
				}
				// A cached height wins. Otherwise the form grows by the content height plus
				// margins minus the group box's current height; content ending at 100 with a
				// 58-pixel group box adds 100 + 12 - 58 + 12 = 66. The result is capped at 550 and
				// cached for this procedure.
				m = this.formHeights.ContainsKey(procedure);
				if (m)
				{
					this.Height = this.formHeights[procedure];
				}
				else
				{
					this.Height += num3 + 12 - this.parameterGroupBox.Height + 12;
					m = (this.Height > 550);
					if (m)
					{
						this.Height = 550;
					}
					this.formHeights.Add(procedure, this.Height);
				}
				this.parameterGroupBox.Visible = true;
			}
			finally
			{
				base.ResumeLayout();
			}
		}

		/// <summary>
		/// Adds a label and one input for a parameter at y position b, then moves b below them. A
		/// non-empty options array produces a drop-down list, otherwise a text box is used. A
		/// non-empty default preselects or fills the input, and a non-empty tooltip is attached. c
		/// is the raw name, t the required flag and x the scroll bar flag.
		/// </summary>
		private void AddParameterControl(ref int b, string c, string[] h, string m, string s, bool t, bool x)
		{
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			label.AutoSize = true;
			// The label shows the spaced-out name followed by a colon, so "TableName" becomes
			// "Table Name:".
			label.Text = string.Format("{0}:", RedshiftProvider.Procedure.SplitWords(c));
			this.parameterPanel.Controls.Add(label);
			label.Location = new System.Drawing.Point(9, b + 3);
			// The label sits 3 pixels below the cursor, and the input starts 3 pixels below the
			// label's bottom.
			b = label.Bottom + 3;
			System.Windows.Forms.Control control = null;
			bool flag = h != null && h.Length > 0;
			if (flag)
			{
				RedshiftProvider.DefineTableForm.TooltipComboBox comboBox = new RedshiftProvider.DefineTableForm.TooltipComboBox();
				float height = 0f;
				System.Drawing.Graphics graphics = this.CreateGraphics();
				try
				{
					string[] array = h;
					for (int i = 0; i < array.Length; i++)
					{
						string str = array[i];
						height = (float)global::System.Math.Max(height, graphics.MeasureString(str, comboBox.Font).Width);
						comboBox.Items.Add(str);
					}
					// The drop-down width is the widest option rounded up plus 25 pixels.
					comboBox.Width = (int)global::System.Math.Ceiling(height) + 25;
				}
				finally
				{
					if (graphics != null)
					{
						((System.IDisposable)graphics).Dispose();
					}
				}
				flag = !string.IsNullOrEmpty(m);
				if (flag)
				{
					// A default that matches none of the option strings leaves the list with no
					// selection.
					comboBox.SelectedItem = m;
				}
				flag = !string.IsNullOrEmpty(s);
				if (flag)
				{
					comboBox.SetTooltipText(s);
				}
				control = comboBox;
				this.parameterPanel.Controls.Add(comboBox);
				this.inputControls.Add(comboBox);
			}
			else
			{
				RedshiftProvider.DefineTableForm.TooltipTextBox textBox = new RedshiftProvider.DefineTableForm.TooltipTextBox();
				flag = !string.IsNullOrEmpty(m);
				if (flag)
				{
					textBox.Text = m;
				}
				flag = !string.IsNullOrEmpty(s);
				if (flag)
				{
					textBox.SetTooltipText(s);
				}
				control = textBox;
				this.parameterPanel.Controls.Add(textBox);
				this.inputControls.Add(textBox);
				// Text box width is the group box width less 39 pixels of margins, and less the
				// scroll bar width as well when x is set.
				textBox.Width = this.parameterGroupBox.Width - 12 - 12 - 15 - (x ? RedshiftProvider.DefineTableForm.ScrollBarWidth : 0);
			}
			control.Location = new System.Drawing.Point(9, b);
			// OnCreateClick expects this exact layout of label, raw name and required flag. A
			// control with any other Tag shape is skipped there.
			control.Tag = new object[]
			{
				label,
				c,
				t
			};
			int right = control.Right;
			int bottom = control.Bottom;
			// Required parameters get a red asterisk placed at the input's right edge, 5 pixels
			// below the cursor.
			flag = (t && right > 0);
			if (flag)
			{
				System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
				label2.AutoSize = true;
				label2.Text = "*";
				label2.ForeColor = System.Drawing.Color.Red;
				this.parameterPanel.Controls.Add(label2);
				label2.Location = new System.Drawing.Point(right, b + 5);
			}
			// b ends at the input's bottom, and ShowParameters adds the gap before the next
			// parameter.
			flag = (bottom > 0);
			if (flag)
			{
				b = bottom;
			}
		}

		private void OnProcedureSelected(object b, System.EventArgs c)
		{
			this.selectedProcedure = (this.procedureComboBox.SelectedItem as RedshiftProvider.Procedure);
			// Every selection change rebuilds the parameter panel from scratch, discarding values
			// typed for the previous procedure.
			this.ShowParameters();
		}

		/// <summary>
		/// Every input is checked before any error is reported, so all missing required fields turn
		/// red together and corrected ones return to normal. Values from valid inputs go into a map
		/// keyed by raw parameter name.
		/// </summary>
		private void OnCreateClick(object b, System.EventArgs c)
		{
			bool flag = this.selectedProcedure == null;
			if (flag)
			{
				this.ShowError(RedshiftProvider.DefineTableForm.ProcRequiredText);
			}
			else
			{
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				bool flag2 = false;
				foreach (System.Windows.Forms.Control current in this.inputControls)
				{
					object[] array = current.Tag as object[];
					System.Windows.Forms.Label label = null;
					string item = "";
					string text = "";
					bool flag3 = false;
					bool flag4 = array != null && array.Length == 3;
					if (flag4)
					{
						label = (array[0] as System.Windows.Forms.Label);
						item = (array[1] as string);
						flag3 = (bool)array[2];
					}
					else
					{
						continue;
					}
					if (current is System.Windows.Forms.TextBox)
					{
						text = (current as System.Windows.Forms.TextBox).Text;
					}
					else
					{
						if (current is System.Windows.Forms.ComboBox)
						{
							// An unselected drop-down yields null, which counts as empty for the
							// required check and is stored as null when optional.
							text = ((current as System.Windows.Forms.ComboBox).SelectedItem as string);
						}
					}
					flag4 = (flag3 && string.IsNullOrEmpty(text));
					if (flag4)
					{
						flag2 = true;
						flag4 = (label != null);
						if (flag4)
						{
							label.ForeColor = System.Drawing.Color.Red;
						}
					}
					else
					{
						flag4 = (label != null);
						if (flag4)
						{
							label.ForeColor = System.Drawing.SystemColors.ControlText;
						}
						// Dictionary.Add throws on a duplicate key, so parameter names within one
						// procedure must be unique.
						dictionary.Add(item, text);
					}
				}
				flag = flag2;
				if (flag)
				{
					this.ShowError(RedshiftProvider.DefineTableForm.ParameterRequiredText);
				}
				else
				{
					// The form closes with OK only when the progress dialog returns OK and the
					// args report success. Any other outcome leaves the form open for another
					// attempt with the same inputs.
					RedshiftProvider.TableDefinitionArgs args = new RedshiftProvider.TableDefinitionArgs(this.selectedProcedure.GetName(), dictionary);
					try
					{
						System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
						flag = (this.progressForm.RunDialog(args) != System.Windows.Forms.DialogResult.OK);
						if (!flag)
						{
							flag = args.IsSuccessful();
							if (flag)
							{
								base.DialogResult = System.Windows.Forms.DialogResult.OK;
								base.Close();
							}
						}
					}
					finally
					{
						// The default cursor is restored in finally, even if the progress dialog
						// throws.
						System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
					}
				}
			}
		}

		private void OnCancelClick(object b, System.EventArgs c)
		{
			base.Close();
		}

		private void ShowError(string b)
		{
			System.Windows.Forms.MessageBox.Show(this, b, RedshiftProvider.DefineTableForm.ErrorTitleText, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
		}

		static DefineTableForm()
		{
			RedshiftProvider.DefineTableForm.TitleKey = "TXT_TITLE.Text";
			RedshiftProvider.DefineTableForm.SchemaTypeKey = "TXT_SCHEMA_TYPE.Text";
			RedshiftProvider.DefineTableForm.ParameterKey = "TXT_PARAMETER.Text";
			RedshiftProvider.DefineTableForm.InfoTitleKey = "INFO_TITLE.Text";
			RedshiftProvider.DefineTableForm.InfoSuccessKey = "INFO_SUCCESS.Text";
			RedshiftProvider.DefineTableForm.InfoSuccessSchemaAtKey = "INFO_SUCCESS_SCHEMA_AT.Text";
			RedshiftProvider.DefineTableForm.ErrorTitleKey = "ERR_TITLE.Text";
			RedshiftProvider.DefineTableForm.ProcRequiredKey = "ERR_PROC_REQUIRED.Text";
			RedshiftProvider.DefineTableForm.ParameterRequiredKey = "ERR_PARAMETER_REQUIRED.Text";
			RedshiftProvider.DefineTableForm.CancelKey = "btCancel.Text";
			RedshiftProvider.DefineTableForm.CreateKey = "btCreate.Text";
			RedshiftProvider.DefineTableForm.TitleText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.TitleKey);
			RedshiftProvider.DefineTableForm.SchemaTypeText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.SchemaTypeKey);
			RedshiftProvider.DefineTableForm.ParameterText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.ParameterKey);
			RedshiftProvider.DefineTableForm.InfoTitleText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.InfoTitleKey);
			RedshiftProvider.DefineTableForm.InfoSuccessText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.InfoSuccessKey);
			RedshiftProvider.DefineTableForm.InfoSuccessSchemaAtText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.InfoSuccessSchemaAtKey);
			RedshiftProvider.DefineTableForm.ErrorTitleText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.ErrorTitleKey);
			RedshiftProvider.DefineTableForm.ProcRequiredText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.ProcRequiredKey);
			RedshiftProvider.DefineTableForm.ParameterRequiredText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.ParameterRequiredKey);
			RedshiftProvider.DefineTableForm.CancelText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.CancelKey);
			RedshiftProvider.DefineTableForm.CreateText = RedshiftProvider.DefineTableForm.GetResourceManager().GetString(RedshiftProvider.DefineTableForm.CreateKey);
			RedshiftProvider.DefineTableForm.ScrollBarWidth = System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
		}

		private sealed class TooltipTextBox : System.Windows.Forms.TextBox
		{
			private string tooltipText;

			private System.Windows.Forms.ToolTip toolTip;

			public TooltipTextBox()
			{
				this.toolTip = new System.Windows.Forms.ToolTip();
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			public void SetTooltipText(string b)
			{
				this.tooltipText = b;
			}

			protected override void OnMouseEnter(System.EventArgs b)
			{
				if (!string.IsNullOrEmpty(this.tooltipText))
				{
					this.toolTip.Show(this.tooltipText, this);
				}
				base.OnMouseEnter(b);
			}

			protected override void OnMouseLeave(System.EventArgs b)
			{
				if (!string.IsNullOrEmpty(this.tooltipText))
				{
					this.toolTip.Hide(this);
				}
				base.OnMouseLeave(b);
			}
		}

		private sealed class TooltipComboBox : System.Windows.Forms.ComboBox
		{
			private string tooltipText;

			private System.Windows.Forms.ToolTip toolTip;

			public TooltipComboBox()
			{
				this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.toolTip = new System.Windows.Forms.ToolTip();
			}

			[global::System.Runtime.CompilerServices.SpecialName]
			public void SetTooltipText(string b)
			{
				this.tooltipText = b;
			}

			protected override void OnMouseEnter(System.EventArgs b)
			{
				if (!string.IsNullOrEmpty(this.tooltipText))
				{
					this.toolTip.Show(this.tooltipText, this);
				}
				base.OnMouseEnter(b);
			}

			protected override void OnMouseLeave(System.EventArgs b)
			{
				if (!string.IsNullOrEmpty(this.tooltipText))
				{
					this.toolTip.Hide(this);
				}
				base.OnMouseLeave(b);
			}
		}

		/// <summary>
		/// Modal dialog that runs one table definition on a worker thread. state is 0 idle, 1
		/// running, 2 canceled, 3 succeeded and 4 failed. It is written under syncRoot and mirrored
		/// into the message label and the single action button by UpdateState. What a click on that
		/// button does depends on the current state.
		/// </summary>
		private sealed class ProgressForm : System.Windows.Forms.Form
		{
			private int state;

			private System.Windows.Forms.SplitContainer splitContainer;

			private System.Windows.Forms.Label messageLabel;

			private System.Windows.Forms.Button actionButton;

			private System.Threading.Thread workerThread;

			private RedshiftProvider.TableDefinitionArgs definitionArgs;

			private string errorMessage;

			/// <summary>
			/// Invoked on the worker thread with syncRoot as the sender. When it is null, DoWork
			/// goes straight to checking the args.
			/// </summary>
			private System.EventHandler<RedshiftProvider.TableDefinitionArgs> defineTableHandler;

			private object syncRoot;

			private static string ConnectingMessage;

			private static string SuccessMessage;

			private static string CanceledMessage;

			private static string IdleMessage;

			private static string UnknownErrorMessage;

			/// <summary>
			/// Delegate types used to marshal label and button updates onto the UI thread.
			/// </summary>
			private delegate void ShowErrorDelegate(string p0);

			private delegate void SetMessageDelegate(string p0);

			private delegate void SetButtonDelegate(bool p0, string p1);

			protected override System.Windows.Forms.CreateParams CreateParams
			{
				get
				{
					CreateParams createParams = base.CreateParams;
					// Clears one bit of the base window style and keeps every other bit: -524289
					// is the bitwise complement of 524288.
					createParams.Style &= -524289;
					return createParams;
				}
			}

			public ProgressForm()
			{
				this.syncRoot = new object();
				this.InitializeComponent();
				this.errorMessage = null;
				this.state = 0;
				this.actionButton.Tag = null;
				this.actionButton.Click += new System.EventHandler(this.OnActionClick);
			}

			/// <summary>
			/// Stores the args and then blocks in ShowDialog. The args must be in place first,
			/// because OnLoad starts the worker that uses them.
			/// </summary>
			public System.Windows.Forms.DialogResult RunDialog(RedshiftProvider.TableDefinitionArgs b)
			{
				this.definitionArgs = b;
				System.Windows.Forms.DialogResult result = base.ShowDialog();
				return result;
			}

			protected override void OnLoad(System.EventArgs b)
			{
				base.OnLoad(b);
				this.StartWork();
			}

			private void StartWork()
			{
				this.workerThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.DoWork));
				// The worker receives the args as its start parameter rather than reading the
				// field later.
				this.workerThread.Start(this.definitionArgs);
			}

			/// <summary>
			/// Under the lock, this marks state 2, aborts the worker and refreshes the UI, ignoring
			/// any exception from those steps. It then leaves the lock and closes the dialog
			/// through Reset.
			/// </summary>
			private void CancelWork()
			{
				bool flag = false;
				object obj = default(object);
				try
				{
					Monitor.Enter(obj = this.syncRoot, ref flag);
					try
					{
						this.state = 2;
						if (this.workerThread != null)
						{
							this.workerThread.Abort();
							this.UpdateState();
						}
					}
					catch
					{
					}
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(obj);
					}
				}
				// Reset runs outside the lock, sets state back to 0 and closes the dialog with
				// Abort, so the caller sees a result other than OK.
				this.Reset();
			}

			private void SetRunning()
			{
				this.errorMessage = null;
				this.state = 1;
			}

			private void SetSucceeded()
			{
				this.workerThread = null;
				this.state = 3;
			}

			private void SetFailed()
			{
				this.workerThread = null;
				this.state = 4;
			}

			private void Reset()
			{
				this.workerThread = null;
				this.state = 0;
				this.UpdateState();
				base.DialogResult = System.Windows.Forms.DialogResult.Abort;
				base.Close();
			}

			/// <summary>
			/// Runs on the worker thread. It marks the run as started under the lock, calls the
			/// handler outside the lock, then records success or the error text under the lock.
			/// Each UpdateState call here blocks until the UI thread has applied the change.
			/// </summary>
			private void DoWork(object b)
			{
				bool flag = false;
				object obj = default(object);
				try
				{
					Monitor.Enter(obj = this.syncRoot, ref flag);
					this.SetRunning();
				}
				finally
				{
					if (flag)
					{
						Monitor.Exit(obj);
					}
				}
				this.UpdateState();
				RedshiftProvider.TableDefinitionArgs args = b as RedshiftProvider.TableDefinitionArgs;
				bool hasHandler = this.defineTableHandler != null;
				if (hasHandler)
				{
					this.defineTableHandler(this.syncRoot, args);
				}
				bool flag3 = false;
				try
				{
					Monitor.Enter(obj = this.syncRoot, ref flag3);
					if (args.IsSuccessful())
					{
						this.SetSucceeded();
					}
					else
					{
						// GetResult returns an empty string rather than null, and ShowErrorMessage
						// replaces empty text with the unknown-error message.
						this.errorMessage = args.GetResult();
						this.SetFailed();
					}
				}
				finally
				{
					if (flag3)
					{
						Monitor.Exit(obj);
					}
				}
				this.UpdateState();
			}

			/// <summary>
			/// Idle closes with Ignore, running cancels the work, and succeeded or failed close
			/// with OK. State 2 sets no result here.
			/// </summary>
			private void OnActionClick(object b, System.EventArgs c)
			{
				int t = this.state;
				if (t != 0)
				{
					if (t != 1)
					{
						if (t != 2)
						{
							if (t != 3)
							{
								if (t == 4)
								{
									base.DialogResult = System.Windows.Forms.DialogResult.OK;
									base.Close();
								}
							}
							else
							{
								base.DialogResult = System.Windows.Forms.DialogResult.OK;
								base.Close();
							}
						}
					}
					else
					{
						this.CancelWork();
					}
				}
				else
				{
					base.DialogResult = System.Windows.Forms.DialogResult.Ignore;
					base.Close();
				}
			}

			private void SetMessage(string b)
			{
				this.messageLabel.Text = b;
			}

			private void SetButton(bool b, string c)
			{
				this.actionButton.Enabled = b;
				this.actionButton.Text = c;
			}

			private void ShowErrorMessage(string b)
			{
				// Grows the dialog when the error text needs more height than the label has,
				// keeping 10 pixels spare. A preferred height of 60 on a 37-pixel label gives 33,
				// so the form and split container grow by 33 and the label becomes 60. A preferred
				// height of 20 gives -7, and nothing changes.
				string value = string.IsNullOrEmpty(b) ? RedshiftProvider.DefineTableForm.ProgressForm.UnknownErrorMessage : b;
				this.messageLabel.Text = string.Format("Error: {0}", value);
				int height = this.messageLabel.GetPreferredSize(new System.Drawing.Size(this.messageLabel.Width, 0)).Height;
				int num = height - this.messageLabel.Height + 10;
				if (num > 0)
				{
					this.Height += num;
					this.splitContainer.Height += num;
					this.messageLabel.Height = height;
				}
			}

			/// <summary>
			/// Invoke runs the setter on the UI thread and waits for it; called from the UI thread,
			/// it runs directly. This lets both CancelWork and DoWork call this method.
			/// </summary>
			private void UpdateState()
			{
				int t = this.state;
				switch (t)
				{
				case 0:
					this.messageLabel.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetMessageDelegate(this.SetMessage), new object[]
					{
						RedshiftProvider.DefineTableForm.ProgressForm.IdleMessage
					});
					this.actionButton.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetButtonDelegate(this.SetButton), new object[]
					{
						true,
						"&Finish"
					});
					break;
				case 1:
					this.messageLabel.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetMessageDelegate(this.SetMessage), new object[]
					{
						RedshiftProvider.DefineTableForm.ProgressForm.ConnectingMessage
					});
					this.actionButton.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetButtonDelegate(this.SetButton), new object[]
					{
						true,
						"&Cancel"
					});
					break;
				case 2:
					this.messageLabel.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetMessageDelegate(this.SetMessage), new object[]
					{
						RedshiftProvider.DefineTableForm.ProgressForm.CanceledMessage
					});
					this.actionButton.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetButtonDelegate(this.SetButton), new object[]
					{
						false,
						"&Finish"
					});
					break;
				case 3:
					this.messageLabel.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetMessageDelegate(this.SetMessage), new object[]
					{
						RedshiftProvider.DefineTableForm.ProgressForm.SuccessMessage
					});
					this.actionButton.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetButtonDelegate(this.SetButton), new object[]
					{
						true,
						"&Finish"
					});
					break;
				// Failure shows the stored error, possibly enlarging the form, and relabels the
				// button Close.
				case 4:
					this.messageLabel.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.ShowErrorDelegate(this.ShowErrorMessage), new object[]
					{
						this.errorMessage
					});
					this.actionButton.Invoke(new RedshiftProvider.DefineTableForm.ProgressForm.SetButtonDelegate(this.SetButton), new object[]
					{
						true,
						"&Close"
					});
					break;
				}
			}

			private void InitializeComponent()
			{
				this.splitContainer = new System.Windows.Forms.SplitContainer();
				this.messageLabel = new System.Windows.Forms.Label();
				this.actionButton = new System.Windows.Forms.Button();
				this.splitContainer.Panel1.SuspendLayout();
				this.splitContainer.Panel2.SuspendLayout();
				this.splitContainer.SuspendLayout();
				base.SuspendLayout();
				this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
				this.splitContainer.IsSplitterFixed = true;
				this.splitContainer.Location = new System.Drawing.Point(0, 0);
				this.splitContainer.Name = "spMain";
				this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
				this.splitContainer.Panel1.BackColor = System.Drawing.SystemColors.Window;
				this.splitContainer.Panel1.Controls.Add(this.messageLabel);
				this.splitContainer.Panel2.Controls.Add(this.actionButton);
				this.splitContainer.Size = new System.Drawing.Size(390, 116);
				this.splitContainer.SplitterDistance = 64;
				this.splitContainer.SplitterWidth = 1;
				this.splitContainer.TabIndex = 0;
				this.messageLabel.AutoSize = false;
				this.messageLabel.Location = new System.Drawing.Point(10, 20);
				this.messageLabel.Name = "lbMain";
				this.messageLabel.Size = new System.Drawing.Size(380, 37);
				this.messageLabel.TabIndex = 0;
				this.messageLabel.Text = "";
				this.actionButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.actionButton.Location = new System.Drawing.Point(294, 11);
				this.actionButton.Name = "btAction";
				this.actionButton.Size = new System.Drawing.Size(88, 26);
				this.actionButton.TabIndex = 2;
				this.actionButton.Text = "Cancel";
				this.actionButton.UseVisualStyleBackColor = true;
				base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
				base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
				base.ClientSize = new System.Drawing.Size(390, 116);
				base.Controls.Add(this.splitContainer);
				base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
				base.MaximizeBox = false;
				base.MinimizeBox = false;
				base.Name = "DefineNewTableProgressForm";
				base.ShowIcon = false;
				base.ShowInTaskbar = false;
				this.Text = RedshiftProvider.DefineTableForm.InfoTitleText;
				this.splitContainer.Panel1.ResumeLayout(false);
				this.splitContainer.Panel1.PerformLayout();
				this.splitContainer.Panel2.ResumeLayout(false);
				this.splitContainer.ResumeLayout(false);
				base.ResumeLayout(false);
			}

			static ProgressForm()
			{
				RedshiftProvider.DefineTableForm.ProgressForm.ConnectingMessage = "Connecting and getting table information from the server. Please wait ...";
				RedshiftProvider.DefineTableForm.ProgressForm.SuccessMessage = "The new table was defined successfully.";
				RedshiftProvider.DefineTableForm.ProgressForm.CanceledMessage = "The operation to define the new table was canceled. Please wait ...";
				// The idle text reuses the connecting text.
				RedshiftProvider.DefineTableForm.ProgressForm.IdleMessage = RedshiftProvider.DefineTableForm.ProgressForm.ConnectingMessage;
				RedshiftProvider.DefineTableForm.ProgressForm.UnknownErrorMessage = "Unknown error happened during the process to define the new table.";
			}
		}
	}
}
