/*
 * Runs a modal dialog where the user picks a schema-creation procedure, fills in its parameters
 * and starts the creation, then waits on a nested progress dialog. On load the form either uses
 * the single procedure directly or builds a drop-down whose selection rebuilds the parameter area.
 * Each generated input carries its label, parameter name and required flag in its Tag, and the
 * Create handler reads those back to validate and collect values. The resulting request goes to
 * ProgressForm, which runs it on a worker thread and uses a lock-guarded state code to drive its
 * message and button. Display text comes from static fields filled from a lazily created resource
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace SqlFunctions {
    /// <summary>
    /// Shared state: selectedProcedure names the procedure whose parameters are on screen, and
    /// parameterControls lists only the input controls (not labels or markers) in the order they
    /// were added.
    /// </summary>
    internal class DefineTableForm : Form {
        /// <summary>
        /// Disposed in Dispose only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The container is released only on explicit disposal (disposing true); the base class is
        /// disposed in both cases.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private Label titleLabel;

        /// <summary>
        /// InitializeComponent runs first, and the static texts it uses are already loaded by type
        /// initialization. A single ProgressForm is created here and reused for every Create click.
        /// selectedProcedure stays null until load or a drop-down selection sets it.
        /// </summary>
        public DefineTableForm() {
            this.InitializeComponent();
            progressForm        = new ProgressForm();
            procedures          = new List<Procedure>();
            formHeights         = new Dictionary<Procedure, int>();
            parameterControls   = new List<Control>();
            selectedProcedure   = null;
        }

        /// <summary>
        /// Layout: the title label at the top, contentPanel at y 23 to 105 for the selector and
        /// parameter group, and the buttons in a bottom-anchored panel. AcceptButton and
        /// CancelButton bind Enter and Esc to Create and Cancel.
        /// </summary>
        private void InitializeComponent() {
            this.titleLabel    = new Label();
            this.contentPanel  = new Panel();
            this.cancelButton  = new Button();
            this.createButton  = new Button();
            this.buttonPanel   = new Panel();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            this.titleLabel.Anchor      = AnchorStyles.Top | AnchorStyles.Bottom | 
                                          AnchorStyles.Left | AnchorStyles.Right;
            this.titleLabel.Location    = new System.Drawing.Point(12, 9);
            this.titleLabel.Name        = "a";
            this.titleLabel.Size        = new System.Drawing.Size(487, 0);
            this.titleLabel.TabIndex    = 24;
            this.contentPanel.Anchor    = AnchorStyles.Top | AnchorStyles.Bottom | 
                                          AnchorStyles.Left | AnchorStyles.Right;
            this.contentPanel.Location  = new System.Drawing.Point(12, 23);
            this.contentPanel.Name      = "z";
            this.contentPanel.Size      = new System.Drawing.Size(487, 82);
            this.contentPanel.TabIndex  = 25;
            this.cancelButton.Anchor     = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location   = new System.Drawing.Point(412, 5);
            this.cancelButton.Name       = "lb";
            this.cancelButton.Size       = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex   = 29;
            this.cancelButton.Text       = cancelText;
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click    += new System.EventHandler(this.OnCancelClick);
            this.createButton.Anchor    = AnchorStyles.Bottom | AnchorStyles.Right;
            this.createButton.Location  = new System.Drawing.Point(331, 5);
            this.createButton.Name      = "lP";
            this.createButton.Size      = new System.Drawing.Size(75, 23);
            this.createButton.TabIndex  = 28;
            this.createButton.Text      = createText;
            this.createButton.UseVisualStyleBackColor = true;
            this.createButton.Click   += new System.EventHandler(this.OnCreateClick);
            this.buttonPanel.Anchor    = AnchorStyles.Bottom | AnchorStyles.Left | 
                                         AnchorStyles.Right;
            this.buttonPanel.Controls.Add(this.createButton);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Location  = new System.Drawing.Point(12, 103);
            this.buttonPanel.Name      = "lx";
            this.buttonPanel.Size      = new System.Drawing.Size(487, 28);
            this.buttonPanel.TabIndex  = 30;
            this.AcceptButton = this.createButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize   = new System.Drawing.Size(511, 143);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox    = false;
            this.MinimizeBox    = false;
            this.Name           = "Te";
            this.ShowIcon       = false;
            this.SizeGripStyle  = SizeGripStyle.Show;
            this.StartPosition  = FormStartPosition.CenterParent;
            this.Text           = titleText;
            this.Load  += new EventHandler(OnFormLoad);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Picks the initial procedure. With zero procedures it throws; with exactly one it builds
        /// that procedure's parameters directly; with more it builds the selector instead.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e) {
            Graphics graphics = this.CreateGraphics();
            try {
                this.Width           = 511;
                this.titleLabel.Text = headerText;

                if (this.procedures.Count == 0)
                    throw ErrorFactory.o("procedure", "No procedure to create the schema was found.");

                if (this.procedures.Count == 1) {
                    this.selectedProcedure = this.procedures[0];
                    this.BuildParameterControls();
                } else {
                    if (this.procedures.Count > 1) {
                        this.BuildProcedureSelector();
                        if (this.procedureComboBox.Items.Count > 0) {
                            // Setting SelectedIndex raises SelectedIndexChanged, so
                            // OnProcedureChanged builds the first procedure's parameters without a
                            // separate call here.
                            this.procedureComboBox.SelectedIndex = 0;
                        }
                    }
                }
            } finally {
                if (graphics != null) graphics.Dispose();
            }
        }

        /// <summary>
        /// The label and combo box are created on the first call and reused afterwards. The label
        /// sits at y 15 and the combo box at y 12, starting 12 pixels right of the label.
        /// </summary>
        private void BuildProcedureSelector() { 
            if (this.procedureLabel == null) {
                this.procedureLabel = new Label();
                this.procedureLabel.Text = schemaTypeText;
                this.contentPanel.Controls.Add(this.procedureLabel);
            }

            this.procedureLabel.Location    = new System.Drawing.Point(0, 15);
            this.procedureLabel.Size        = this.procedureLabel.PreferredSize;

            if (this.procedureComboBox == null) {
                this.procedureComboBox = new ComboBox();
                this.procedureComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                this.procedureComboBox.SelectedIndexChanged += new EventHandler(this.OnProcedureChanged);
                this.contentPanel.Controls.Add(this.procedureComboBox);
            }

            this.procedureComboBox.Location    = new System.Drawing.Point(this.procedureLabel.Right + 12, 12);
            // Keeps the combo box inside contentPanel. For example, Right 520 with a panel width
            // of 487 cuts the width by 33.
            if (this.procedureComboBox.Right > this.contentPanel.Width) {
                this.procedureComboBox.Width   -= this.procedureComboBox.Right - this.contentPanel.Width;
            }
            float maxWidth = 0;
            Graphics graphics = this.CreateGraphics();
            try {
                foreach (Procedure procedure in procedures) {
                    this.procedureComboBox.Items.Add(procedure);
                    maxWidth = Math.Max(maxWidth, graphics.MeasureString(procedure.ToString(), this.procedureComboBox.Font).Width);
                }
                // The width is the widest measured item plus 25 for the drop-down arrow. For
                // example, a widest item of 130.4 gives 131 + 25 = 156.
                this.procedureComboBox.Width = (int)Math.Ceiling(maxWidth) + 25;
            } finally {
                if (graphics != null) graphics.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the parameter area for selectedProcedure. The first call creates the nesting
        /// contentPanel &gt; group box &gt; auto-scrolling fill panel &gt; auto-sized
        /// parameterPanel. Later calls only clear parameterPanel's children and parameterControls,
        /// so inputs from an earlier procedure are not read by OnCreateClick.
        /// </summary>
        private void BuildParameterControls() {
            Procedure procedure = this.selectedProcedure;
            try {
                this.SuspendLayout();

                if (this.parameterGroupBox == null) {
                    this.parameterPanel          = new Panel();
                    this.parameterPanel.AutoSize = true;
                    this.parameterPanel.Anchor   = AnchorStyles.Top | AnchorStyles.Left | 
                                                   AnchorStyles.Right;
                    Panel scrollPanel            = new Panel();
                    scrollPanel.AutoScroll       = true;
                    scrollPanel.Dock             = DockStyle.Fill;
                    this.parameterGroupBox          = new GroupBox();
                    this.parameterGroupBox.Text     = parameterText;
                    this.parameterGroupBox.Padding  = new System.Windows.Forms.Padding(3, 3, 1, 3);
                    this.parameterGroupBox.Anchor   = AnchorStyles.Top | AnchorStyles.Bottom | 
                                                      AnchorStyles.Left | AnchorStyles.Right;
                    scrollPanel.Controls.Add(this.parameterPanel);
                    this.parameterGroupBox.Controls.Add(scrollPanel);
                    this.contentPanel.Controls.Add(this.parameterGroupBox);
                } else {
                    this.parameterPanel.Controls.Clear();
                }
                this.parameterControls.Clear();
                // The group box starts 12 pixels below the selector label, or at 12 when there is
                // no selector. For example, a label Bottom of 28 gives top 40 and height 82 - 40 -
                // 12 = 30.
                int top          = (this.procedureLabel == null ? 0 : this.procedureLabel.Bottom) + 12;
                int height       = this.contentPanel.Height - top - 12;
                this.parameterGroupBox.Location = new System.Drawing.Point(0, top);
                this.parameterGroupBox.Size     = new System.Drawing.Size(this.contentPanel.Width, height);
                this.parameterPanel.Width       = this.contentPanel.Width;
                // The group box is hidden while rows are added and shown again at the end.
                this.parameterGroupBox.Visible  = false;

                // y is the running vertical cursor inside parameterPanel. AddParameterControl
                // advances it by reference past each row, and 3 pixels are added between rows.
                int y            = 3;
                int count        = procedure.GetParameterCount();
                bool hasScrollBar = false;
                // More than 8 parameters are assumed to overflow, so text boxes are narrowed by
                // the system scroll-bar width.
                if (count > 8) {
                    hasScrollBar = true;
                }
                for (int index = 0; index < count; index++) {
                    this.AddParameterControl(ref y, procedure.GetParameterName(index), procedure.GetValidValues(index),
                           procedure.GetDefaultValue(index), procedure.GetCaption(index), 
                           procedure.IsParameterRequired(index), hasScrollBar);
                    y += 3;
                }

                // The first time a procedure is shown, the form grows by the content height (y +
                // 12) minus the group box height, plus 12, and is capped at 550; that height is
                // then cached per procedure. For example, y 150 and a group box height of 30 add
                // 150 + 12 - 30 + 12 = 144. Later selections of the same procedure reuse the
                // cached height.
                if (this.formHeights.ContainsKey(procedure)) {
                    this.Height   = this.formHeights[procedure];
                } else {
                    this.Height  += y + 12 - this.parameterGroupBox.Height + 12;
                    if (this.Height > 550) {
                        this.Height = 550;
                    }
                    this.formHeights.Add(procedure, this.Height);
                }
                this.parameterGroupBox.Visible   = true;
            } finally {
                // ResumeLayout sits in finally, so layout resumes even if a Procedure accessor
                // throws.
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Adds one row: a label, then below it either a combo box (when validValues has at least
        /// one entry) or a text box, plus a red asterisk when the parameter is required. On return,
        /// y is set to the bottom of the input.
        /// </summary>
        private void AddParameterControl(ref int y, string name, string[] validValues, string defaultValue, string caption, 
           bool required, bool hasScrollBar) { 
            Label label      = new Label();
            label.AutoSize   = true;
            // For example, the name "TableName" is shown as "Table Name:".
            label.Text       = String.Format("{0}:", Procedure.FormatDisplayName(name));
            this.parameterPanel.Controls.Add(label);
            label.Location   = new System.Drawing.Point(9, y + 3);
            // The label is added before it is positioned, so its auto-sized Bottom is known here.
            // The input then goes 3 pixels below it.
            y                = label.Bottom + 3;
            Control input    = null;

            if (validValues != null && validValues.Length > 0) {
                ParameterComboBox comboBox = new ParameterComboBox();
                float maxWidth = 0;
                Graphics graphics = this.CreateGraphics();
                try {
                    foreach (string value in validValues) {
                        float current = maxWidth;
                        SizeF size    = graphics.MeasureString(value, comboBox.Font);
                        maxWidth      = Math.Max(current, size.Width);
                        comboBox.Items.Add(value);
                    }
                    comboBox.Width = (int)Math.Ceiling(maxWidth) + 25;
                } finally {
                    if (graphics != null) graphics.Dispose();
                }
                if (!string.IsNullOrEmpty(defaultValue)) {
                    // The default is applied only when one is given; otherwise the drop-down
                    // starts with no selection, which reads as empty in OnCreateClick.
                    comboBox.SelectedItem = defaultValue;
                }
                if (!string.IsNullOrEmpty(caption)) {
                    comboBox.SetTooltipText(caption);
                }
                input        = comboBox;
                this.parameterPanel.Controls.Add(comboBox);
                this.parameterControls.Add(comboBox);
            } else {
                ParameterTextBox textBox = new ParameterTextBox();
                if (!string.IsNullOrEmpty(defaultValue)) {
                    textBox.Text  = defaultValue;
                }
                if (!string.IsNullOrEmpty(caption)) {
                    textBox.SetTooltipText(caption);
                }
                input        = textBox;
                this.parameterPanel.Controls.Add(textBox);
                this.parameterControls.Add(textBox);
                // The text box fills the group box minus margins of 12 + 12 + 15. For example, a
                // width of 487 gives 448, or 448 minus the scroll-bar width when more than 8
                // parameters are shown.
                textBox.Width = this.parameterGroupBox.Width - 12 - 12 - 15 - (hasScrollBar ? scrollBarWidth : 0);
            }
            input.Location   = new System.Drawing.Point(9, y);
            // OnCreateClick expects exactly this three-element layout (Label, name, required) and
            // skips any input whose Tag differs.
            input.Tag        = new object[] { label, name, required };
            int right        = input.Right;
            int bottom       = input.Bottom;
            // The asterisk is placed right after the input, 5 pixels lower, to line up with its
            // text.
            if (required && right > 0) {
                Label marker     = new Label();
                marker.AutoSize  = true;
                marker.Text      = "*";
                marker.ForeColor = System.Drawing.Color.Red;
                this.parameterPanel.Controls.Add(marker);
                marker.Location  = new System.Drawing.Point(right, y + 5);
            }
            if (bottom > 0) {
                y            = bottom;
            }
        }

        /// <summary>
        /// Rebuilds the parameter area whenever the drop-down selection changes, including the
        /// initial selection made in OnFormLoad.
        /// </summary>
        private void OnProcedureChanged(object sender, EventArgs e) { 
            this.selectedProcedure = this.procedureComboBox.SelectedItem as Procedure;
            this.BuildParameterControls();
        }

        /// <summary>
        /// Validates every input before reporting, so all missing required fields turn red at once.
        /// Each earlier red label is reset to normal once it has a value. The collected values are
        /// keyed by the raw parameter name, so two parameters with the same name would make
        /// values.Add throw.
        /// </summary>
        private void OnCreateClick(object sender, EventArgs e) { 
            if (this.selectedProcedure == null) {
                this.ShowError(procedureRequiredText);
                return;
            }
            Dictionary<string, string> values = new Dictionary<string, string>();
            bool missing     = false;
            foreach (Control control in this.parameterControls) {
                object[] info      = control.Tag as object[];
                Label label        = null;
                string name        = "";
                string value       = "";
                bool required      = false;
                if (info != null && info.Length == 3) {
                    label    = info[0] as Label;
                    name     = info[1] as string;
                    required = (bool)info[2];
                } else {
                    continue;
                }
                if (control is TextBox) {
                    value    = ((TextBox)control).Text;
                } else {
                    if (control is ComboBox) {
                        // A drop-down with no selection yields null, which counts as empty in the
                        // required check.
                        value = ((ComboBox)control).SelectedItem as string;
                    }
                }
                if (required && string.IsNullOrEmpty(value)) {
                    missing  = true;
                    if (label != null) {
                        label.ForeColor = Color.Red;
                    }
                } else {
                    if (label != null) {
                        label.ForeColor = SystemColors.ControlText;
                    }
                    values.Add(name, value);
                }
            }
            // A single message covers all missing fields; the dialog stays open for correction.
            if (missing) {
                this.ShowError(parameterRequiredText);
                return;
            }

            // This form closes with OK only when the progress dialog returns OK and the request
            // reports success. An aborted or failed run leaves this form open with its inputs
            // intact.
            SchemaCreationRequest request = new SchemaCreationRequest(this.selectedProcedure.GetName(), values);
            try {
                Cursor.Current = Cursors.WaitCursor;
                if (this.progressForm.ShowProgress(request) == DialogResult.OK) {
                    if (request.IsSucceeded()) {
                        this.DialogResult = DialogResult.OK;
                        Close();
                    }
                }
            } finally {
                // Restoring the cursor in finally undoes the wait cursor even if ShowProgress
                // throws.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The Cancel button's DialogResult property already supplies the result; Close ends the
        /// dialog.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e) { 
            Close();
        }

        /// <summary>
        /// Shows a modal error box owned by this form, using the resource-based error title.
        /// </summary>
        private void ShowError(string message) { 
            MessageBox.Show(this, message, errorTitleText, MessageBoxButtons.OK, 
                            MessageBoxIcon.Error);
        }

        /// <summary>
        /// Reused across Create clicks; each ShowProgress call starts a new worker.
        /// </summary>
        private DefineTableForm.ProgressForm progressForm;

        private List<Procedure> procedures;

        /// <summary>
        /// Caches the form height per procedure, so switching back to a procedure restores the size
        /// computed for it the first time.
        /// </summary>
        private Dictionary<Procedure, int> formHeights;

        /// <summary>
        /// Holds only the inputs, not their labels or markers, and is cleared on every rebuild.
        /// </summary>
        private List<Control> parameterControls;

        private Procedure selectedProcedure;

        private Panel contentPanel;

        private Panel buttonPanel;

        private Label procedureLabel;

        private ComboBox procedureComboBox;

        private GroupBox parameterGroupBox;

        private Panel parameterPanel;

        private Button cancelButton;

        private Button createButton;

        /// <summary>
        /// A text box that shows the parameter caption as a tooltip while the mouse is over it;
        /// with no caption set, hovering does nothing extra.
        /// </summary>
        private sealed class ParameterTextBox : TextBox {
            public ParameterTextBox() {
                this.toolTip                = new ToolTip();
            }
            protected override void OnMouseEnter(EventArgs e) {
                if (!string.IsNullOrEmpty(this.tooltipText)) {
                    this.toolTip.Show(this.tooltipText, this);
                }
                base.OnMouseEnter     (e);
            }
            protected override void OnMouseLeave(EventArgs e) {
                if (!string.IsNullOrEmpty(this.tooltipText)) {
                    this.toolTip.Hide(this);
                }
                base.OnMouseLeave     (e);
            }
            public void SetTooltipText(string text) {
                this.tooltipText = text;
            }
            private string tooltipText;

            private ToolTip toolTip;
        }

        /// <summary>
        /// Like ParameterTextBox, but DropDownList mode limits input to the listed values, which is
        /// why OnCreateClick reads SelectedItem rather than Text.
        /// </summary>
        private sealed class ParameterComboBox : ComboBox {
            public ParameterComboBox() {
                this.DropDownStyle            = ComboBoxStyle.DropDownList;
                this.toolTip                  = new ToolTip();
            }
            protected override void OnMouseEnter(EventArgs e) {
                if (!string.IsNullOrEmpty(tooltipText)) {
                    this.toolTip.Show(this.tooltipText, this);
                }
                base.OnMouseEnter     (e);
            }
            protected override void OnMouseLeave(EventArgs e) {
                if (!string.IsNullOrEmpty(tooltipText)) {
                    this.toolTip.Hide(this);
                }
                base.OnMouseLeave     (e);
            }
            public void SetTooltipText(string text) {
                this.tooltipText = text;
            }
            private string tooltipText;

            private ToolTip toolTip;
        }

        /// <summary>
        /// A modal progress dialog that runs a request on a background thread. The state codes are:
        /// 0 ready or reset, 1 running, 2 canceling, 3 succeeded, 4 failed. Each state change goes
        /// through UpdateState, which sets the message and the action button's label and enabled
        /// flag.
        /// </summary>
        private sealed class ProgressForm : Form {
            public ProgressForm() {
                this.InitializeComponent();

                this.errorMessage             = null;
                this.state                    = 0;
                this.actionButton.Tag         = null;
                this.actionButton.Click      += new EventHandler(OnActionButtonClick);
            }

            /// <summary>
            /// These delegates let UpdateState marshal label and button changes onto the UI thread
            /// through Invoke.
            /// </summary>
            private delegate void ErrorDelegate(string p0);

            private delegate void MessageDelegate(string p0);

            private delegate void CloseButtonDelegate(bool p0, string p1);

            /// <summary>
            /// Blocks until the dialog closes. The worker starts from OnLoad, so the request must
            /// be stored before ShowDialog.
            /// </summary>
            public DialogResult ShowProgress(SchemaCreationRequest request)  {
                this.request      = request;

                DialogResult result = ShowDialog();

                return result;
            }

            /// <summary>
            /// Clears one window-style bit from the base parameters before the window handle is
            /// created.
            /// </summary>
            protected override CreateParams CreateParams  { 
                get {
                    CreateParams parameters = base.CreateParams;
                    parameters.Style       &= ~0x80000;
                    CreateParams result     = parameters;

                    return result;
                }
            }

            /// <summary>
            /// Starts the worker only after the base load, when the window handle exists for the
            /// worker's Invoke calls.
            /// </summary>
            protected override void OnLoad(EventArgs e) {
                base.OnLoad           (e);
                this.StartWorker();
            }

            private void StartWorker() {
                this.worker           = new System.Threading.Thread(this.Execute);
                this.worker.Start     (this.request);
            }

            /// <summary>
            /// Polls the lock every 50 ms while pumping messages instead of blocking, because the
            /// worker calls Invoke while holding syncRoot, and Invoke waits for the UI thread. A
            /// plain blocking wait here could deadlock both threads. Errors while stopping the
            /// worker are swallowed, and the dialog then resets and closes with Abort.
            /// </summary>
            private void CancelOperation() {
                while (!System.Threading.Monitor.TryEnter(this.syncRoot, 50)) {
                    Application.DoEvents();
                }
                try {
                    this.state        = 2;
                    if (this.worker != null) {
                        this.worker.Abort();
                        this.UpdateState();
                    }
                } catch {
                } finally {
                    System.Threading.Monitor.Exit(this.syncRoot);
                }
                this.ResetAndAbort();
            }

            /// <summary>
            /// Clears any earlier error text and shows the running message with an enabled Cancel
            /// button.
            /// </summary>
            private void SetRunning() {
                this.errorMessage     = null;
                this.state            = 1;
                this.UpdateState();
            }

            /// <summary>
            /// The worker reference is dropped once the work ends, so a later CancelOperation finds
            /// no thread to stop.
            /// </summary>
            private void SetSucceeded() {
                this.worker           = null;
                this.state            = 3;
                this.UpdateState();
            }

            private void SetFailed() {
                this.worker           = null;
                this.state            = 4;
                this.UpdateState();
            }

            /// <summary>
            /// Ends the dialog with Abort, so ShowProgress returns Abort and OnCreateClick keeps
            /// its form open.
            /// </summary>
            private void ResetAndAbort() {
                this.worker           = null;
                this.state            = 0;
                this.UpdateState();

                this.DialogResult     = DialogResult.Abort;
                Close();
            }

            /// <summary>
            /// Runs on the worker thread. State changes happen under syncRoot, but executeRequest
            /// runs outside the lock and receives syncRoot as its sender. If no handler is set, the
            /// request keeps its initial failed state with an empty error, so the failed branch
            /// shows the unknown-error text.
            /// </summary>
            private void Execute(object argument) {
                System.Threading.Monitor.Enter(this.syncRoot);
                try {
                    this.SetRunning();
                } finally {
                    System.Threading.Monitor.Exit(this.syncRoot);
                }

                SchemaCreationRequest request = argument as SchemaCreationRequest;
                if (this.executeRequest != null) {
                    this.executeRequest.Invoke(this.syncRoot, request);
                }

                System.Threading.Monitor.Enter(this.syncRoot);
                try {
                    if (request.IsSucceeded()) {
                        this.SetSucceeded();
                    } else {
                        this.errorMessage = request.GetErrorMessage();
                        this.SetFailed();
                    }
                } finally {
                    System.Threading.Monitor.Exit(this.syncRoot);
                }
            }

            /// <summary>
            /// The action button's meaning depends on state: close with Ignore when ready, cancel
            /// while running, ignore clicks while canceling, and close with OK after success or
            /// failure.
            /// </summary>
            private void OnActionButtonClick(object sender, EventArgs e) {
                switch (this.state) {
                    case 0:
                        this.DialogResult = DialogResult.Ignore;
                        Close();
                        break;

                    case 1:
                        this.CancelOperation();
                        break;

                    case 2:
                        break;

                    case 3:
                    case 4:
                        this.DialogResult = DialogResult.OK;
                        Close();
                        break;

                    default:
                        break;
                }
            }

            private void SetMessage(string message) {
                this.messageLabel.Text   = message;
            }

            private void SetButton(bool enabled, string text) {
                this.actionButton.Enabled  = enabled;
                this.actionButton.Text     = text;
            }

            /// <summary>
            /// Shows the error and grows the dialog downward if the text needs more room at the
            /// current label width. For example, a label height of 37 and a preferred height of 65
            /// give a delta of 38, which is added to the form and the split container. The dialog
            /// never shrinks here.
            /// </summary>
            private void ShowError(string message) {
                string text     = string.IsNullOrEmpty(message) ? unknownErrorMessage : message;
                this.messageLabel.Text = string.Format("Error: {0}", text);
                int preferred   = this.messageLabel.GetPreferredSize(new Size(this.messageLabel.Width, 0)).Height;
                int delta       = preferred - this.messageLabel.Height + 10;
                if (delta > 0) {
                    this.Height                 += delta;
                    this.splitContainer.Height  += delta;
                    this.messageLabel.Height     = preferred;
                }
            }

            /// <summary>
            /// Called from the worker thread (SetRunning, SetSucceeded, SetFailed) and from the UI
            /// thread (CancelOperation, ResetAndAbort). Invoke runs the update on the UI thread in
            /// both cases.
            /// </summary>
            private void UpdateState() {
                switch (state) {
                    case 0:
                        this.Invoke(new DefineTableForm.ProgressForm.MessageDelegate(this.SetMessage), new object[] { readyMessage });
                        this.Invoke(new DefineTableForm.ProgressForm.CloseButtonDelegate(SetButton), new object[] { 
                          true, "&Finish" });
                        break;

                    case 1:
                        this.Invoke(new DefineTableForm.ProgressForm.MessageDelegate(this.SetMessage), new object[] { connectingMessage });
                        this.Invoke(new DefineTableForm.ProgressForm.CloseButtonDelegate(SetButton), new object[] { 
                          true, "&Cancel" });
                        break;

                    case 2:
                        this.Invoke(new DefineTableForm.ProgressForm.MessageDelegate(this.SetMessage), new object[] { canceledMessage });
                        this.Invoke(new DefineTableForm.ProgressForm.CloseButtonDelegate(SetButton), new object[] { 
                          false, "&Finish" });
                        break;
                    
                    case 3:
                        this.Invoke(new DefineTableForm.ProgressForm.MessageDelegate(this.SetMessage), new object[] { successMessage });
                        this.Invoke(new DefineTableForm.ProgressForm.CloseButtonDelegate(SetButton), new object[] { 
                          true, "&Finish" });
                        break;

                    case 4:
                        this.Invoke(new DefineTableForm.ProgressForm.ErrorDelegate(this.ShowError), new object[] { errorMessage });
                        this.Invoke(new DefineTableForm.ProgressForm.CloseButtonDelegate(SetButton), new object[] { 
                          true, "&Close" });
                        break;

                    default:
                        break;
                }
            }

            /// <summary>
            /// Builds a white message area above a fixed-height bottom panel holding the action
            /// button; the splitter is fixed so the two areas cannot be resized.
            /// </summary>
            private void InitializeComponent() {
                this.splitContainer = new SplitContainer ();
                this.messageLabel   = new Label          ();
                this.actionButton   = new Button         ();
                this.splitContainer.Panel1.SuspendLayout();
                this.splitContainer.Panel2.SuspendLayout();
                this.splitContainer.SuspendLayout();
                this.SuspendLayout();
                this.splitContainer.FixedPanel = FixedPanel.Panel2;
                this.splitContainer.IsSplitterFixed = true;
                this.splitContainer.Location = new Point(0, 0);
                this.splitContainer.Name   = "f";
                this.splitContainer.Orientation = Orientation.Horizontal;
                this.splitContainer.Panel1.BackColor = SystemColors.Window;
                this.splitContainer.Panel1.Controls.Add(this.messageLabel);
                this.splitContainer.Panel2.Controls.Add(this.actionButton);
                this.splitContainer.Size   = new Size(390, 116);
                this.splitContainer.SplitterDistance = 64;
                this.splitContainer.SplitterWidth = 1;
                this.splitContainer.TabIndex = 0;
                this.messageLabel.AutoSize = false;
                this.messageLabel.Location = new Point(10, 20);
                this.messageLabel.Name   = "u";
                this.messageLabel.Size   = new Size(380, 37);
                this.messageLabel.TabIndex = 0;
                this.messageLabel.Text   = "";
                this.actionButton.DialogResult = DialogResult.Cancel;
                this.actionButton.Location = new Point(294, 11);
                this.actionButton.Name   = "k";
                this.actionButton.Size   = new Size(88, 26);
                this.actionButton.TabIndex = 2;
                this.actionButton.Text   = "Cancel";
                this.actionButton.UseVisualStyleBackColor = true;
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.StartPosition = FormStartPosition.CenterParent;
                this.ClientSize = new Size(390, 116);
                this.Controls.Add(this.splitContainer);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name     = "YG";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
                this.Text     = DefineTableForm.titleText;
                this.splitContainer.Panel1.ResumeLayout(false);
                this.splitContainer.Panel1.PerformLayout();
                this.splitContainer.Panel2.ResumeLayout(false);
                this.splitContainer.ResumeLayout(false);
                this.ResumeLayout(false);
            }

            private int state;

            private SplitContainer splitContainer;

            private Label messageLabel;

            private Button actionButton;

            /// <summary>
            /// Guards state transitions between the UI thread and the worker; it is also passed to
            /// executeRequest as its sender.
            /// </summary>
            private object syncRoot = new object();

            private System.Threading.Thread worker;

            private SchemaCreationRequest request;

            private string errorMessage;

            /// <summary>
            /// Receives the lock object and the request; when it is null, Execute skips the work
            /// step.
            /// </summary>
            private EventHandler<SchemaCreationRequest> executeRequest;

            private static string connectingMessage = @"Connecting and getting table information from the server. Please wait ...";

            private static string successMessage = @"The new table was defined successfully.";

            private static string canceledMessage = @"The operation to define the new table was canceled. Please wait ...";

            /// <summary>
            /// Uses the same text as the connecting message, so a reset shows the connecting text
            /// again.
            /// </summary>
            private static string readyMessage = connectingMessage;

            private static string unknownErrorMessage = @"Unknown error happened during the process to define the new table.";
        }

        /// <summary>
        /// Resource keys; the matching static text fields below are initialized in declaration
        /// order at type initialization.
        /// </summary>
        private static string titleKey = "TXT_TITLE.Text";

        private static string schemaTypeKey = "TXT_SCHEMA_TYPE.Text";

        private static string parameterKey = "TXT_PARAMETER.Text";

        private static string infoTitleKey = "INFO_TITLE.Text";

        static string headerText = DefineTableForm.GetResourceManager().GetString(titleKey);

        static string schemaTypeText = DefineTableForm.GetResourceManager().GetString(schemaTypeKey);

        static string parameterText = DefineTableForm.GetResourceManager().GetString(parameterKey);

        static string titleText = DefineTableForm.GetResourceManager().GetString(infoTitleKey);

        /// <summary>
        /// Lazily creates the manager with base name "DefineNewTableForm" from this assembly.
        /// resourceManager has no initializer of its own, so the instance created by earlier static
        /// initializers is not overwritten when its declaration is reached.
        /// </summary>
        internal static ResourceManager GetResourceManager() {
            if (resourceManager == null) {
                resourceManager = new ResourceManager("DefineNewTableForm", typeof(DefineTableForm).Assembly);
            }
            return resourceManager;
        }

        private static string infoSuccessKey = "INFO_SUCCESS.Text";

        private static string infoSuccessSchemaAtKey = "INFO_SUCCESS_SCHEMA_AT.Text";

        private static string errorTitleKey = "ERR_TITLE.Text";

        private static string procedureRequiredKey = "ERR_PROC_REQUIRED.Text";

        private static string parameterRequiredKey = "ERR_PARAMETER_REQUIRED.Text";

        static string successText = DefineTableForm.GetResourceManager().GetString(infoSuccessKey);

        static string successSchemaAtText = DefineTableForm.GetResourceManager().GetString(infoSuccessSchemaAtKey);

        static string errorTitleText = DefineTableForm.GetResourceManager().GetString(errorTitleKey);

        static string procedureRequiredText = DefineTableForm.GetResourceManager().GetString(procedureRequiredKey);

        static string parameterRequiredText = DefineTableForm.GetResourceManager().GetString(parameterRequiredKey);

        private static string cancelButtonKey = "btCancel.Text";

        private static string createButtonKey = "btCreate.Text";

        static string cancelText = DefineTableForm.GetResourceManager().GetString(cancelButtonKey);

        static string createText = DefineTableForm.GetResourceManager().GetString(createButtonKey);

        /// <summary>
        /// Read once at type initialization and used to narrow text boxes when a scroll bar is
        /// expected.
        /// </summary>
        static int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;

        private static ResourceManager resourceManager;
    }

    /// <summary>
    /// Describes one schema-creation procedure and its ordered parameters. The index-based
    /// accessors return null (or false) for an out-of-range index instead of throwing.
    /// </summary>
    internal class Procedure {
        private string name;

        private List<Procedure.ProcedureParameter> parameters;

        /// <summary>
        /// Inserts a space before each uppercase letter and trims the ends. For example,
        /// "CreateOrderTable" becomes "Create Order Table" and "ID" becomes "I D". Null or empty
        /// input returns null.
        /// </summary>
        public static string FormatDisplayName(string text) {
            if (!string.IsNullOrEmpty(text)) {
                StringBuilder builder = new StringBuilder();

                foreach (char c in text) {
                    if (char.IsUpper(c))
                        builder.Append(" ");
                    
                    builder.Append(c);
                }

                return builder.ToString().Trim(' ');
            }
            return null;
        }

        public string GetName() {
            return this.name;
        }

        public int GetParameterCount() {
            return this.parameters.Count;
        }

        public string GetParameterName(int index) {
            if (index > -1 && index < this.parameters.Count)
                return this.parameters[index].Name;
            return null;
        }

        /// <summary>
        /// Splits on commas and trims spaces only. For example, "Small, Large" gives ["Small",
        /// "Large"]. An empty string gives one empty entry, which still makes AddParameterControl
        /// choose a drop-down.
        /// </summary>
        public string[] GetValidValues(int index) { 
            if (index > -1 && index < this.parameters.Count) { 
                string values = this.parameters[index].ValidValues;
                if (values != null) { 
                    string[] parts = values.Split(',');
                    List<string> result = new List<string>();
                    foreach (string part in parts) { 
                        result.Add(part.Trim(' '));
                    }
                    return result.ToArray();
                }
            }
            return null;
        }

        public string GetDefaultValue(int index) {
            if (index > -1 && index < this.parameters.Count) { 
                return this.parameters[index].DefaultValue;
            }
            return null;
        }

        public string GetCaption(int index) {
            if (index > -1 && index < this.parameters.Count) { 
                return this.parameters[index].Caption;
            }
            return null;
        }

        public bool IsParameterRequired(int index) {
            if (index > -1 && index < this.parameters.Count) { 
                return this.parameters[index].IsRequired;
            }
            return false;
        }
        
        /// <summary>
        /// The drop-down shows and measures procedures by this formatted name.
        /// </summary>
        public override string ToString() {
            return FormatDisplayName(this.name);
        }

        /// <summary>
        /// ValidValues holds a comma-separated list that GetValidValues splits; null means free
        /// text input.
        /// </summary>
        private struct ProcedureParameter {
            public string Name;

            public string ValidValues;

            public string DefaultValue;

            public string Caption;

            public bool IsRequired;
        }
    }

    /// <summary>
    /// Carries the procedure name and collected parameter values to the progress dialog's work
    /// handler. It starts unsucceeded with an empty error message.
    /// </summary>
    internal class SchemaCreationRequest : EventArgs {
        internal SchemaCreationRequest(string procedureName, Dictionary<string, string> parameters) {
            this.procedureName = procedureName;
            this.parameters    = parameters;
            this.succeeded     = false;
            this.errorMessage  = "";
        }

        public bool IsSucceeded() {
            return this.succeeded;
        }

        /// <summary>
        /// Returns an empty string instead of null, so callers can test it with
        /// string.IsNullOrEmpty alone.
        /// </summary>
        public string GetErrorMessage() {
            return this.errorMessage == null ? "" : this.errorMessage;
        }

        private string procedureName;

        private Dictionary<string, string> parameters;

        private bool succeeded;

        private string errorMessage;
    }
}
