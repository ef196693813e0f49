/*
 * Collects the inputs for a table-defining procedure and runs it as a TableDefinitionJob inside a
 * modal progress dialog. On load the form either shows one procedure's parameters directly or
 * offers a combo box, and each change of selection rebuilds the parameter rows. Each row's input
 * control carries a Tag of caption, raw name and required flag, and OnCreateClick reads that Tag
 * to validate and build the argument map. The nested DefineProgressForm runs the job on a worker
 * thread and moves through an integer state. It shares that state with the UI thread under
 * syncRoot and pushes UI changes back with Invoke. The dialog closes with OK only after the
 * progress dialog returns OK and the job reports success.
 */
namespace MongoDbProvider
{
   using System;
   using System.Collections.Generic;
   using System.Text;
   using System.Threading;
   using System.Drawing;
   using System.Resources;
   using System.Windows.Forms;

   #region Class DefineTableForm

   /// <summary>
   /// Define a form to create a new table through executing a stored procedure that can generate the schema metadata of a new table. The
   /// form simplifies the process and facilitates interaction with the user. It allows selecting a proper 'define table' procedure, defines
   /// parameter names and default values, and supports executing the operation done by the procedure with feedback to the user in asynchronous
   /// manner, as some procedures take time to execute.
   /// </summary>
   internal class DefineTableForm : Form {
	 #region Constructors

	 /// <summary>
	 /// Initialize a new instance of the form.
	 /// </summary>
	 public DefineTableForm () {
		// The static caption fields read here are filled by static initializers before any
		// instance exists, so the button texts are already loaded.
		this.InitializeComponent ();

		// One progress dialog is created per form and reused for every Create click; Run replaces
		// its job each time.
		this.progressForm = new DefineProgressForm ();

		this.procedures = new List <ProcedureInfo> ();
		// Caches the form height worked out for each procedure, so switching back to a procedure
		// restores the same size instead of growing again.
		this.formHeights = new Dictionary <ProcedureInfo, int> ();
		// Holds only the input controls of the current rows, in creation order, and not the
		// captions or required markers; OnCreateClick walks this list.
		this.parameterControls = new List <Control> ();

		// Null until a procedure is chosen; OnCreateClick refuses to run while it stays null.
		this.selectedProcedure = null;
	 }

	 #endregion

	 #region Member - Overridden

	 protected override void Dispose (bool disposing) {
		if (disposing && this.components != null) {
		   this.components.Dispose ();
		}

		base.Dispose (disposing);
	 }

	 #endregion

	 #region Member - Initialization

	 /// <summary>
	 /// Lays out three areas: the info label at the top, formPanel for the selector and parameters,
	 /// and the buttons panel anchored to the bottom. Anchoring lets formPanel stretch when
	 /// ShowParameters changes the form height.
	 /// </summary>
	 private void InitializeComponent () {
		this.infoLabel = new Label ();

		this.formPanel = new Panel ();

		this.cancelButton = new Button ();
		this.createButton = new Button ();

		this.buttonsPanel = new Panel ();

		this.buttonsPanel.SuspendLayout ();
		this.SuspendLayout ();

		this.infoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.infoLabel.Location = new Point (12, 9);
		this.infoLabel.Name = "lbInfo";
		this.infoLabel.Size = new Size (487, 0);
		this.infoLabel.TabIndex = 24;

		this.formPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.formPanel.Location = new Point (12, 23);
		this.formPanel.Name = "pnForm";
		this.formPanel.Size = new Size (487, 82);
		this.formPanel.TabIndex = 25;

		this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		// Giving the button DialogResult.Cancel closes the modal dialog with Cancel on click;
		// OnCancelClick also calls Close.
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.Location = new Point (412, 5);
		this.cancelButton.Name = "btCancel";
		this.cancelButton.Size = new Size (75, 23);
		this.cancelButton.TabIndex = 29;
		this.cancelButton.Text = cancelText;
		this.cancelButton.UseVisualStyleBackColor = true;
		this.cancelButton.Click += this.OnCancelClick;

		this.createButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.createButton.Location = new Point (331, 5);
		this.createButton.Name = "btCreate";
		this.createButton.Size = new Size (75, 23);
		this.createButton.TabIndex = 28;
		this.createButton.Text = createText;
		this.createButton.UseVisualStyleBackColor = true;
		this.createButton.Click += this.OnCreateClick;

		this.buttonsPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.buttonsPanel.Controls.Add (this.createButton);
		this.buttonsPanel.Controls.Add (this.cancelButton);
		this.buttonsPanel.Location = new Point (12, 103);
		this.buttonsPanel.Name = "pnButtons";
		this.buttonsPanel.Size = new Size (487, 28);
		this.buttonsPanel.TabIndex = 30;

		// Enter triggers Create and Escape triggers Cancel.
		this.AcceptButton = this.createButton;
		this.AutoScaleDimensions = new SizeF (6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.CancelButton = this.cancelButton;
		this.ClientSize = new Size (511, 143);
		this.Controls.Add (this.buttonsPanel);
		this.Controls.Add (this.formPanel);
		this.Controls.Add (this.infoLabel);
		this.FormBorderStyle = FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "DefineNewTableForm";
		this.ShowIcon = false;
		this.SizeGripStyle = SizeGripStyle.Show;
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = infoTitle;
		this.Load += this.OnFormLoad;

		this.buttonsPanel.ResumeLayout (false);
		this.ResumeLayout (false);
	 }

	 #endregion

	 #region Member - Events

	 /// <summary>
	 /// Chooses the layout from the number of procedures: zero stops loading, one goes straight to
	 /// its parameters, and more than one shows the selector first.
	 /// </summary>
	 private void OnFormLoad (Object sender, EventArgs e) {
		Graphics g = this.CreateGraphics ();

		try {
		   // Forces the outer width back to 511 pixels; the anchored panels resize with it.
		   this.Width = 511;
		   this.infoLabel.Text = titleText;

		   if (this.procedures.Count == 0) {
			 // An empty list ends loading with the thrown exception rather than showing a form
			 // with nothing to pick.
			 throw ExceptionFactory.n ("procedure", "No procedure to create the schema was found.", new object [0]);
		   }

		   // With a single procedure no selector is built, so procedureLabel stays null and
		   // ShowParameters places the group box 12 pixels from the top.
		   if (this.procedures.Count == 1) {
			 this.selectedProcedure = this.procedures [0];
			 this.ShowParameters ();
		   } else if (this.procedures.Count > 1) {
			 this.ShowProcedureSelector ();
			 if (this.procedureComboBox.Items.Count > 0) {
			    // Setting the index raises SelectedIndexChanged, which runs OnProcedureChanged and
			    // builds the first procedure's parameters; without this line the group box would
			    // not appear until the user picks an entry.
			    this.procedureComboBox.SelectedIndex = 0;
			 }
		   }
		} finally {
		   if (g != null) {
			 g.Dispose ();
		   }
		}
	 }

	 /// <summary>
	 /// The label and combo box are created once and reused; later calls only reposition them and
	 /// add the items.
	 /// </summary>
	 private void ShowProcedureSelector () {
		if (this.procedureLabel == null) {
		   this.procedureLabel = new Label ();
		   this.procedureLabel.Text = schemaTypeText;
		   this.formPanel.Controls.Add (this.procedureLabel);
		}

		this.procedureLabel.Location = new Point (0, 15);
		this.procedureLabel.Size = this.procedureLabel.PreferredSize;

		if (this.procedureComboBox == null) {
		   this.procedureComboBox = new ComboBox ();
		   this.procedureComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		   this.procedureComboBox.SelectedIndexChanged += this.OnProcedureChanged;
		   this.formPanel.Controls.Add (this.procedureComboBox);
		}

		// The combo box starts 12 pixels right of the label and 3 pixels higher than it.
		this.procedureComboBox.Location = new Point (this.procedureLabel.Right + 12, 12);
		if (this.procedureComboBox.Right > this.formPanel.Width) {
		   this.procedureComboBox.Width -= this.procedureComboBox.Right - this.formPanel.Width;
		}

		float maxWidth = 0;
		Graphics g = this.CreateGraphics ();
		try {
		   foreach (ProcedureInfo procedure in this.procedures) {
			 this.procedureComboBox.Items.Add (procedure);
			 // The text measured is ToString, which the combo box also displays, so the width
			 // follows the display names rather than the raw procedure names.
			 maxWidth = Math.Max (maxWidth, g.MeasureString (procedure.ToString (), this.procedureComboBox.Font).Width);
		   }

		   // The widest name is rounded up and given 25 pixels more; for example, a widest name of
		   // 132.4 gives 133 + 25 = 158.
		   this.procedureComboBox.Width = (int) Math.Ceiling (maxWidth) + 25;
		} finally {
		   if (g != null) {
			 g.Dispose ();
		   }
		}
	 }

	 /// <summary>
	 /// Rebuilds the parameter area for selectedProcedure, then sizes the form to fit it, growing
	 /// it at most once per procedure and capping it at 550.
	 /// </summary>
	 private void ShowParameters () {
		ProcedureInfo procedure = this.selectedProcedure;
		try {
		   this.SuspendLayout ();

		   if (this.parametersGroupBox == null) {
			 // Three containers are nested: parametersPanel auto-sizes to its rows, the
			 // auto-scrolling scrollPanel fills the group box, and a scroll bar appears once the
			 // rows are taller than the group box.
			 this.parametersPanel = new Panel ();
			 this.parametersPanel.AutoSize = true;
			 this.parametersPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			 Panel scrollPanel = new Panel ();
			 scrollPanel.AutoScroll = true;
			 scrollPanel.Dock = DockStyle.Fill;

			 this.parametersGroupBox = new GroupBox ();
			 this.parametersGroupBox.Text = parameterText;
			 this.parametersGroupBox.Padding = new Padding (3, 3, 1, 3);
			 this.parametersGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			 scrollPanel.Controls.Add (this.parametersPanel);
			 this.parametersGroupBox.Controls.Add (scrollPanel);
			 this.formPanel.Controls.Add (this.parametersGroupBox);
		   } else {
			 this.parametersPanel.Controls.Clear ();
		   }
		   // Clearing the list keeps OnCreateClick from reading inputs left over from a previously
		   // selected procedure.
		   this.parameterControls.Clear ();

		   // Places the group box 12 pixels under the selector label, or at 12 when there is none,
		   // and fills the rest of formPanel except a 12-pixel margin. For example, a label bottom
		   // of 28 gives top 40 and, with formPanel at 82, a height of 30.
		   int top = (this.procedureLabel == null ? 0 : this.procedureLabel.Bottom) + 12, height = this.formPanel.Height - top - 12;

		   this.parametersGroupBox.Location = new Point (0, top);
		   this.parametersGroupBox.Size = new Size (this.formPanel.Width, height);

		   this.parametersPanel.Width = this.formPanel.Width;
		   // The group box stays hidden until every row is added and the form height is set.
		   this.parametersGroupBox.Visible = false;

		   // offset is the running y position inside parametersPanel. AddParameter advances it by
		   // ref past each row, and 3 pixels are added between rows.
		   int offset = 3, count = procedure.GetParameterCount ();
		   bool needsScroll = false;
		   // More than 8 parameters is taken to mean a vertical scroll bar will show, so text
		   // boxes are narrowed by its width.
		   if (count > 8) {
			 needsScroll = true;
		   }

		   for (int index = 0; index < count; ++index) {
			 this.AddParameter (ref offset, procedure.GetParameterName (index), procedure.GetParameterValues (index), procedure.GetParameterDefault (index), procedure.GetParameterToolTip (index), procedure.IsParameterRequired (index), needsScroll);
			 offset += 3;
		   }

		   if (this.formHeights.ContainsKey (procedure)) {
			 this.Height = this.formHeights [procedure];
		   } else {
			 // The group box stretches with the form, so content height (offset + 12) minus its
			 // current height, plus 12, is the growth needed whichever procedure sized the form
			 // before. For example, offset 150 and a group box of 30 add 144 pixels.
			 this.Height += offset + 12 - this.parametersGroupBox.Height + 12;
			 if (this.Height > 550) {
			    this.Height = 550;
			 }

			 this.formHeights.Add (procedure, this.Height);
		   }
		   this.parametersGroupBox.Visible = true;
		} finally {
		   this.ResumeLayout ();
		}
	 }

	 /// <summary>
	 /// Builds one row. A caption sits at top + 3, the input sits at the caption's bottom + 3, and
	 /// a red asterisk follows required inputs. The ref top then ends at the input's bottom.
	 /// </summary>
	 private void AddParameter (ref int top, String name, String [] values, String defaultValue, String toolTip, bool required, bool needsScroll) {
		Label caption = new Label ();
		caption.AutoSize = true;
		// For example, the name "tableName" becomes the caption "table Name:".
		caption.Text = String.Format ("{0}:", ProcedureInfo.ToDisplayName (name));
		this.parametersPanel.Controls.Add (caption);

		caption.Location = new Point (9, top + 3);

		top = caption.Bottom + 3;

		Control input = null;
		// A non-empty list of allowed values gives a drop-down list; otherwise, including when
		// values is null, the input is a free text box.
		if (values != null && values.Length > 0) {
		   ToolTipComboBox comboBox = new ToolTipComboBox ();
		   float maxWidth = 0;
		   Graphics graphics = this.CreateGraphics ();
		   try {
			 foreach (String value in values) {
			    maxWidth = Math.Max (maxWidth, graphics.MeasureString (value, comboBox.Font).Width);
			    comboBox.Items.Add (value);
			 }
			 // Sized to the longest allowed value plus 25 pixels, just like the procedure
			 // selector.
			 comboBox.Width = (int) Math.Ceiling (maxWidth) + 25;
		   } finally {
			 if (graphics != null) {
			    graphics.Dispose ();
			 }
		   }

		   if (!String.IsNullOrEmpty (defaultValue)) {
			 // The default must equal one of the trimmed values to be selected; a ComboBox given
			 // an item that is not in its list selects nothing.
			 comboBox.SelectedItem = defaultValue;
		   }

		   if (!String.IsNullOrEmpty (toolTip)) {
			 comboBox.SetTipText (toolTip);
		   }

		   input = comboBox;
		   this.parametersPanel.Controls.Add (comboBox);
		   this.parameterControls.Add (comboBox);
		} else {
		   ToolTipTextBox textBox = new ToolTipTextBox ();
		   if (!String.IsNullOrEmpty (defaultValue)) {
			 textBox.Text = defaultValue;
		   }

		   if (!String.IsNullOrEmpty (toolTip)) {
			 textBox.SetTipText (toolTip);
		   }

		   input = textBox;
		   this.parametersPanel.Controls.Add (textBox);
		   this.parameterControls.Add (textBox);

		   // Fills the group box less 12 + 12 + 15 pixels of margin and, when a scroll bar is
		   // expected, its width. For example, 487 - 39 = 448, or 431 with a 17-pixel scroll bar.
		   textBox.Width = this.parametersGroupBox.Width - 12 - 12 - 15 - (needsScroll ? DefineTableForm.scrollBarWidth : 0);
		}

		input.Location = new Point (9, top);
		// OnCreateClick depends on this exact three-element order: caption Label, raw parameter
		// name, required flag.
		input.Tag = new Object [] { caption, name, required };

		int right = input.Right, bottom = input.Bottom;

		// The marker sits immediately right of the input, 5 pixels below the row top.
		if (required && right > 0) {
		   Label marker = new Label ();
		   marker.AutoSize = true;
		   marker.Text = "*";
		   marker.ForeColor = Color.Red;
		   this.parametersPanel.Controls.Add (marker);

		   marker.Location = new Point (right, top + 5);
		}

		if (bottom > 0) {
		   top = bottom;
		}
	 }

	 /// <summary>
	 /// Rebuilds the parameter rows whenever the user picks a different procedure.
	 /// </summary>
	 private void OnProcedureChanged (Object sender, EventArgs e) {
		this.selectedProcedure = this.procedureComboBox.SelectedItem as ProcedureInfo;
		this.ShowParameters ();
	 }

	 /// <summary>
	 /// Validates every required input, builds the name-to-value map and runs the job through the
	 /// progress dialog, which keeps this form open on any outcome other than success.
	 /// </summary>
	 private void OnCreateClick (Object sender, EventArgs e) {
		if (this.selectedProcedure == null) {
		   this.ShowError (DefineTableForm.procRequiredError);
		   return;
		}

		Dictionary <String, String> arguments = new Dictionary <String, String> ();

		bool missing = false;
		foreach (Control control in this.parameterControls) {
		   Object [] tag = control.Tag as Object [];
		   Label caption = null;
		   String name = "", value = "";
		   bool required = false;
		   // Controls without a three-element Tag are skipped, contributing neither a value nor a
		   // validation error.
		   if (tag != null && tag.Length == 3) {
			 caption = tag [0] as Label;
			 name = tag [1] as String;
			 required = (bool) tag [2];
		   } else {
			 continue;
		   }

		   if (control is TextBox) {
			 value = ((TextBox) control).Text;
		   } else if (control is ComboBox) {
			 // An unselected combo box gives null, which fails the required check; for an optional
			 // parameter the null is added to the map as its value.
			 value = ((ComboBox) control).SelectedItem as String;
		   }

		   // The loop keeps going after a miss so every empty required caption turns red in a
		   // single click.
		   if (required && String.IsNullOrEmpty (value)) {
			 missing = true;

			 if (caption != null) {
			    caption.ForeColor = Color.Red;
			 }

			 continue;
		   } else {
			 if (caption != null) {
			    // Resets the colour so a caption flagged on an earlier attempt clears once its
			    // field is filled.
			    caption.ForeColor = SystemColors.ControlText;
			 }

			 // Two inputs with the same parameter name would make Add throw.
			 arguments.Add (name, value);
		   }
		}

		if (missing) {
		   this.ShowError (DefineTableForm.parameterRequiredError);
		   return;
		}

		// The job carries the raw procedure name from GetName, not the display name.
		TableDefinitionJob job = new TableDefinitionJob (this.selectedProcedure.GetName (), arguments);
		try {
		   Cursor.Current = Cursors.WaitCursor;

		   // A failed job or an aborted run leaves this form open with the user's inputs, so they
		   // can be changed and the job run again.
		   if (this.progressForm.Run (job) == DialogResult.OK && job.IsSucceeded ()) {
			 DialogResult = DialogResult.OK;
			 Close ();
		   }
		} finally {
		   // Restored in finally so the wait cursor does not remain if Run throws.
		   Cursor.Current = Cursors.Default;
		}
	 }

	 private void OnCancelClick (Object sender, EventArgs e) {
		Close ();
	 }

	 #endregion

	 #region Member - Utility

	 /// <summary>
	 /// Creates the manager on first call for the resource base name "DefineNewTableForm" in this
	 /// assembly; the static caption fields call it while the type initializes.
	 /// </summary>
	 internal static ResourceManager Resources () {
		if (resourceManager == null) {
		   resourceManager = new ResourceManager ("DefineNewTableForm", typeof (DefineTableForm).Assembly);
		}

		return resourceManager;
	 }

	 private void ShowError (String message) {
		// MessageBoxIcon.Hand shows the error icon.
		MessageBox.Show (this, message, DefineTableForm.errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
	 }

	 #endregion

	 #region Class SpecialClasses

	 /// <summary>
	 /// A drop-down list that allows only the listed values and shows its tip while the mouse is
	 /// over it, if a tip text was set.
	 /// </summary>
	 private sealed class ToolTipComboBox : ComboBox {
	    private String tipText;
	    private ToolTip toolTip;

	    public ToolTipComboBox () {
		 this.DropDownStyle = ComboBoxStyle.DropDownList;
		 this.toolTip = new ToolTip ();
	    }

	    public void SetTipText (String text) {
		 this.tipText = text;
	    }

	    protected override void OnMouseEnter (EventArgs e) {
		 if (!String.IsNullOrEmpty (this.tipText)) {
		    this.toolTip.Show (this.tipText, this);
		 }

		 base.OnMouseEnter (e);
	    }

	    protected override void OnMouseLeave (EventArgs e) {
		 if (!String.IsNullOrEmpty (this.tipText)) {
		    this.toolTip.Hide (this);
		 }

		 base.OnMouseLeave (e);
	    }
	 }

	 /// <summary>
	 /// A text box that shows its tip while the mouse is over it, if a tip text was set.
	 /// </summary>
	 private sealed class ToolTipTextBox : TextBox {
	    private String tipText;
	    private ToolTip toolTip;

	    public ToolTipTextBox () {
		 this.toolTip = new ToolTip ();
	    }

	    public void SetTipText (String text) {
		 this.tipText = text;
	    }

	    protected override void OnMouseEnter (EventArgs e) {
		 if (!String.IsNullOrEmpty (this.tipText)) {
		    this.toolTip.Show (this.tipText, this);
		 }

		 base.OnMouseEnter (e);
	    }

	    protected override void OnMouseLeave (EventArgs e) {
		 if (!String.IsNullOrEmpty (this.tipText)) {
		    this.toolTip.Hide (this);
		 }

		 base.OnMouseLeave (e);
	    }
	 }

	 /// <summary>
	 /// Modal dialog that runs one job on a worker thread. state is 0 idle or aborted, 1 running, 2
	 /// canceling, 3 succeeded or 4 failed, and it decides both the message and what the single
	 /// button does.
	 /// </summary>
	 private sealed class DefineProgressForm : Form {
	    public DefineProgressForm () {
		 this.InitializeComponent ();

		 this.errorMessage = null;
		 this.state = 0;

		 // The button keeps DialogResult.Cancel from InitializeComponent; OnProcessClick then
		 // picks the actual result by state.
		 this.processButton.Tag = null;
		 this.processButton.Click += this.OnProcessClick;
	    }

	    protected override CreateParams CreateParams {
		 get  {
		    CreateParams parameters = base.CreateParams;
		    // With no system menu the title bar has no close box, so the process button is the way
		    // to end the dialog.
		    parameters.Style &= ~0x80000;	// Remove the WS_SYSMENU style.
		    return parameters;
		 }
	    }

	    /// <summary>
	    /// The job must be stored before ShowDialog because OnLoad starts the worker, and that
	    /// worker reads this.job.
	    /// </summary>
	    public DialogResult Run (TableDefinitionJob job) {
		 this.job = job;

		 DialogResult result = this.ShowDialog ();

		 return result;
	    }

	    protected override void OnLoad (EventArgs e) {
		 base.OnLoad (e);

		 this.StartWorker ();
	    }

	    private void StartWorker () {
		 // A new thread is created for each run, and the job is handed to it as the start
		 // argument.
		 this.worker = new Thread (this.DoWork);
		 this.worker.Start (this.job);
	    }

	    /// <summary>
	    /// Runs on the UI thread. Under the lock it marks the state canceling, aborts the worker
	    /// and shows the canceling text. It then resets the state outside the lock and closes the
	    /// dialog with Abort. Exceptions from the abort or the UI update are ignored, so the dialog
	    /// still closes.
	    /// </summary>
	    private void CancelWork () {
		 bool lockTaken = false;
		 try {
		    Monitor.Enter (this.syncRoot, ref lockTaken);

		    try {
			 this.state = 2;

			 if (this.worker != null) {
			    this.worker.Abort ();
			    this.UpdateState ();
			 }
		    } catch {}
		 } finally {
		    if (lockTaken) {
			 Monitor.Exit (this.syncRoot);
		    }
		 }

		 this.SetAborted ();
	    }

	    /// <summary>
	    /// Called on the worker thread while it holds syncRoot; this only sets fields, and DoWork
	    /// updates the UI after releasing the lock.
	    /// </summary>
	    private void SetRunning () {
		 this.errorMessage = null;
		 this.state = 1;
	    }

	    private void SetSucceeded () {
		 // Runs on the worker thread; clearing worker means a later cancel finds no thread to
		 // abort.
		 this.worker = null;
		 this.state = 3;

		 this.UpdateState ();
	    }

	    private void SetFailed () {
		 this.worker = null;
		 this.state = 4;

		 this.UpdateState ();
	    }

	    /// <summary>
	    /// Closing with Abort makes Run return Abort, which OnCreateClick treats as not finished.
	    /// </summary>
	    private void SetAborted () {
		 this.worker = null;
		 this.state = 0;

		 this.UpdateState ();

		 this.DialogResult = DialogResult.Abort;
		 this.Close ();
	    }

	    /// <summary>
	    /// This runs on the worker thread. The running state is set and the result is read under
	    /// syncRoot; UpdateState marshals the changes to the UI thread with Invoke only after the
	    /// lock is released, so a cancel waiting on the lock cannot block it.
	    /// </summary>
	    private void DoWork (Object argument) {
		 bool lockTaken = false;
		 try {
		    Monitor.Enter (this.syncRoot, ref lockTaken);

		    this.SetRunning ();
		 } finally {
		    if (lockTaken) {
			 Monitor.Exit (this.syncRoot);
		    }
		 }

		 this.UpdateState ();

		 TableDefinitionJob currentJob = argument as TableDefinitionJob;
		 
		 // The handler gets syncRoot as sender and the job as arguments. When no handler is set,
		 // the job keeps its initial not-succeeded state with an empty message and ends in the
		 // failed state.
		 if (this.workHandler != null) {
		    this.workHandler.Invoke (this.syncRoot, currentJob);
		 }

		 bool resultLockTaken = false;
		 bool succeeded = false;
		 try {
		    Monitor.Enter (this.syncRoot, ref resultLockTaken);

		    // The outcome is read under the lock so it cannot interleave with CancelWork changing
		    // the shared state.
		    succeeded = currentJob.IsSucceeded ();
		    if (!succeeded) {
			 // GetMessage returns "" for a missing message, and SetError then shows the
			 // unknown-error text instead.
			 this.errorMessage = currentJob.GetMessage ();
		    }
		 } finally {
		    if (resultLockTaken) {
			 Monitor.Exit (this.syncRoot);
		    }
		 }

		 if (succeeded) {
		    this.SetSucceeded ();
		 } else {
		    this.SetFailed ();
		 }
	    }

	    /// <summary>
	    /// Because the button has DialogResult.Cancel, the form's result is Cancel before this
	    /// handler runs; each case that closes the form replaces it. Idle closes with Ignore,
	    /// running cancels, canceling does nothing, and a finished job closes with OK.
	    /// </summary>
	    private void OnProcessClick (Object sender, EventArgs e) {
		 switch (this.state) {
		 case 0:
		    this.DialogResult = DialogResult.Ignore;
		    this.Close ();

		    break;

		 case 1:
		    this.CancelWork ();

		    break;

		 case 2:
		    break;

		 case 3:
		 case 4:
		    this.DialogResult = DialogResult.OK;
		    this.Close ();

		    break;
		 }
	    }

	    private void SetMessage (String text) {
		 this.messageLabel.Text = text;
	    }

	    private void SetButton (bool enabled, String text) {
		 this.processButton.Enabled = enabled;
		 this.processButton.Text = text;
	    }

	    /// <summary>
	    /// Shows the error and, when the wrapped text needs more room, grows the label, split
	    /// container and form by the same amount. For example, a preferred height of 63 against 37
	    /// gives 63 - 37 + 10 = 36 pixels.
	    /// </summary>
	    private void SetError (String message) {
		 String text = String.IsNullOrEmpty (message) ? DefineProgressForm.unknownErrorText : message;
		 this.messageLabel.Text = String.Format ("Error: {0}", text);

		 int preferredHeight = this.messageLabel.GetPreferredSize (new Size (this.messageLabel.Width, 0)).Height;
		 int growth = preferredHeight - this.messageLabel.Height + 10;

		 if (growth > 0) {
		    this.Height += growth;

		    this.splitContainer.Height += growth;
		    this.messageLabel.Height = preferredHeight;
		 }
	    }

	    /// <summary>
	    /// Maps the current state to a message and button setting through Invoke, which waits until
	    /// the UI thread has applied them; it is called from both the worker and the UI thread.
	    /// </summary>
	    private void UpdateState () {
		 switch (this.state) {
		 case 0:
		    this.Invoke (new SetTextDelegate (this.SetMessage), DefineProgressForm.initialText);
		    this.Invoke (new SetButtonDelegate (this.SetButton), true, "&Finish");
		    break;

		 case 1:
		    this.Invoke (new SetTextDelegate (this.SetMessage), DefineProgressForm.connectingText);
		    this.Invoke (new SetButtonDelegate (this.SetButton), true, "&Cancel");
		    break;

		 case 2:
		    this.Invoke (new SetTextDelegate (this.SetMessage), DefineProgressForm.canceledText);
		    this.Invoke (new SetButtonDelegate (this.SetButton), false, "&Finish");
		    break;

		 case 3:
		    this.Invoke (new SetTextDelegate (this.SetMessage), DefineProgressForm.successText);
		    this.Invoke (new SetButtonDelegate (this.SetButton), true, "&Finish");
		    break;

		 case 4:
		    this.Invoke (new SetErrorDelegate (this.SetError), this.errorMessage);
		    this.Invoke (new SetButtonDelegate (this.SetButton), true, "&Close");
		    break;
		 }
	    }

	    private void InitializeComponent () {
		 this.splitContainer = new SplitContainer ();
		 this.messageLabel = new Label ();
		 this.processButton = new Button ();

		 this.splitContainer.Panel1.SuspendLayout ();
		 this.splitContainer.Panel2.SuspendLayout ();
		 this.splitContainer.SuspendLayout ();
		 this.SuspendLayout ();

		 // Panel2, which holds the button, keeps its size, so height added in SetError goes to the
		 // message panel.
		 this.splitContainer.FixedPanel = FixedPanel.Panel2;
		 this.splitContainer.IsSplitterFixed = true;
		 this.splitContainer.Location = new Point (0, 0);
		 this.splitContainer.Name = "splitContainer1";
		 this.splitContainer.Orientation = Orientation.Horizontal;
		 this.splitContainer.Panel1.BackColor = SystemColors.Window;
		 this.splitContainer.Panel1.Controls.Add (this.messageLabel);
		 this.splitContainer.Panel2.Controls.Add (this.processButton);
		 this.splitContainer.Size = new Size (390, 116);
		 this.splitContainer.SplitterDistance = 64;
		 this.splitContainer.SplitterWidth = 1;
		 this.splitContainer.TabIndex = 0;

		 this.messageLabel.AutoSize = false;
		 this.messageLabel.Location = new Point (10, 20);
		 this.messageLabel.Name = "lbMessage";
		 this.messageLabel.Size = new Size (380, 37);
		 this.messageLabel.TabIndex = 0;
		 this.messageLabel.Text = "";

		 this.processButton.DialogResult = DialogResult.Cancel;
		 this.processButton.Location = new Point (294, 11);
		 this.processButton.Name = "btProcess";
		 this.processButton.Size = new Size (88, 26);
		 this.processButton.TabIndex = 2;
		 this.processButton.Text = "Cancel";
		 this.processButton.UseVisualStyleBackColor = true;

		 this.AutoScaleDimensions = new SizeF (6F, 13F);
		 this.AutoScaleMode = AutoScaleMode.Font;
		 this.StartPosition = FormStartPosition.CenterParent;
		 this.ClientSize = new Size (390, 116);
		 this.Controls.Add (this.splitContainer);
		 this.FormBorderStyle = FormBorderStyle.FixedDialog;
		 this.MaximizeBox = false;
		 this.MinimizeBox = false;
		 this.Name = "ExecutingOperationForm";
		 this.ShowIcon = false;
		 this.ShowInTaskbar = false;
		 this.Text = DefineTableForm.infoTitle;

		 this.splitContainer.Panel1.ResumeLayout (false);
		 this.splitContainer.Panel1.PerformLayout ();
		 this.splitContainer.Panel2.ResumeLayout (false);
		 this.splitContainer.ResumeLayout (false);
		 this.ResumeLayout (false);
	    }

	    #region Class Data

	    private Int32 state;

	    private SplitContainer splitContainer;
	    private Label messageLabel;
	    private Button processButton;

	    private Thread worker;

	    private TableDefinitionJob job;
	    private String errorMessage;

	    private static String connectingText = "Connecting and getting table information from the server. Please wait ...";
	    private static String successText = "The new table was defined successfully.";
	    private static String canceledText = "The operation to define the new table was canceled. Please wait ...";

	    /// <summary>
	    /// The dialog opens showing the same text as the running state.
	    /// </summary>
	    private static String initialText = DefineProgressForm.connectingText;
	    private static String unknownErrorText = "Unknown error happened during the process to define the new table.";

	    /// <summary>
	    /// Guards state, errorMessage and worker, which the worker thread and the UI thread both
	    /// change.
	    /// </summary>
	    private object syncRoot = new object ();

	    private delegate void SetTextDelegate (String text);
	    private delegate void SetErrorDelegate (String message);
	    private delegate void SetButtonDelegate (bool enabled, String text);

	    private EventHandler <TableDefinitionJob> workHandler;

	    #endregion
	 }

	 #endregion

	 #region Class Data

	 private static ResourceManager resourceManager;

	 /// <summary>
	 /// Read once, when the type initializes.
	 /// </summary>
	 private static int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;

	 /// <summary>
	 /// Static initializers run in textual order, so resourceManager, declared above, is still null
	 /// here and Resources creates it on this first call.
	 /// </summary>
	 private static String titleText = Resources ().GetString ("TXT_TITLE.Text");
	 private static String schemaTypeText = Resources ().GetString ("TXT_SCHEMA_TYPE.Text");
	 private static String parameterText = Resources ().GetString ("TXT_PARAMETER.Text");

	 private static String infoTitle = Resources ().GetString ("INFO_TITLE.Text");
	 private static String infoSuccess = Resources ().GetString ("INFO_SUCCESS.Text");
	 private static String infoSuccessSchemaAt = Resources ().GetString ("INFO_SUCCESS_SCHEMA_AT.Text");

	 private static String errorTitle = Resources ().GetString ("ERR_TITLE.Text");
	 private static String procRequiredError = Resources ().GetString ("ERR_PROC_REQUIRED.Text");
	 private static String parameterRequiredError = Resources ().GetString ("ERR_PARAMETER_REQUIRED.Text");

	 private static String cancelText = Resources ().GetString ("btCancel.Text");
	 private static String createText = Resources ().GetString ("btCreate.Text");

	 private DefineProgressForm progressForm;

	 private List <ProcedureInfo> procedures;
	 private Dictionary <ProcedureInfo, int> formHeights;
	 private List <Control> parameterControls;
	 private ProcedureInfo selectedProcedure;

	 private Label infoLabel;
	 private Label procedureLabel;
	 private ComboBox procedureComboBox;
	 private GroupBox parametersGroupBox;
	 private Panel parametersPanel;
	 private Panel formPanel;
	 private Button cancelButton;
	 private Button createButton;
	 private Panel buttonsPanel;

	 private System.ComponentModel.IContainer components = null;

	 #endregion
   }

   #endregion
}
