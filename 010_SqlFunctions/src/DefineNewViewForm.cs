/*
 * Collects a view name and SQL text, checks that both are non-blank, and passes them as a
 * ViewRequest to a nested modal WorkerDialog that runs the request on a background thread. The
 * worker dialog keeps an integer state (0 idle, 1 running, 2 aborting, 3 finished, 4 failed). The
 * worker thread and the UI thread share that state, guarded by syncRoot. UpdateState marshals each
 * label and button change to the UI thread with Invoke. All captions come from static fields
 * filled once through a lazily created ResourceManager. The outer form closes with OK only when
 * the worker dialog returns OK and the request reports success.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SqlFunctions
{
    internal class DefineNewViewForm : Form
    {
        private static string LabelNameKey = "LABEL_NAME.Text";
        private static string LabelSqlTextKey = "LABEL_SQL_TEXT.Text";
        private static string InfoTitleKey = "INFO_TITLE.Text";
        private static string ButtonOkKey = "BTN_OK.Text";
        private static string ButtonCancelKey = "BTN_CANCEL.Text";
        private static string ErrorTitleKey = "ERR_TITLE.Text";
        private static string ErrorParameterRequiredKey = "ERR_PARAMETER_REQUIRED.Text";
        private static string InfoWaitingKey = "INFO_WAITING.Text";
        private static string InfoFinishedKey = "INFO_FINISHED.Text";
        private static string InfoAbortingKey = "INFO_ABORTING.Text";
        private static string InfoUnknownErrorKey = "INFO_UNKNOWN_ERROR.Text";
        private static string LabelNameText = GetResourceManager().GetString(LabelNameKey);
        private static string LabelSqlText = GetResourceManager().GetString(LabelSqlTextKey);
        private static string InfoTitleText = GetResourceManager().GetString(InfoTitleKey);
        private static string ButtonOkText = GetResourceManager().GetString(ButtonOkKey);
        private static string ButtonCancelText = GetResourceManager().GetString(ButtonCancelKey);
        private static string ErrorTitleText = GetResourceManager().GetString(ErrorTitleKey);
        private static string ErrorParameterRequiredText = GetResourceManager().GetString(ErrorParameterRequiredKey);
        private static string InfoWaitingText = GetResourceManager().GetString(InfoWaitingKey);
        private static string InfoFinishedText = GetResourceManager().GetString(InfoFinishedKey);
        private static string InfoAbortingText = GetResourceManager().GetString(InfoAbortingKey);
        /// <summary>
        /// The idle message deliberately reuses the waiting text rather than loading its own key.
        /// </summary>
        private static string InfoIdleText = InfoWaitingText;
        private static string InfoUnknownErrorText = GetResourceManager().GetString(InfoUnknownErrorKey);
        private Label nameLabel;
        private TextBox nameTextBox;
        private Label sqlLabel;
        private TextBox sqlTextBox;
        private Button okButton;
        private Button cancelButton;
        /// <summary>
        /// One worker dialog is created per form and reused for every OK click, so its fields carry
        /// over between runs.
        /// </summary>
        private WorkerDialog workerDialog;
        private static global::System.Resources.ResourceManager resourceManager;
        private global::System.ComponentModel.IContainer components = null;
        public DefineNewViewForm()
        {
            InitializeComponent();
            this.workerDialog = new WorkerDialog();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.nameLabel = new Label();
            this.nameTextBox = new TextBox();
            this.sqlLabel = new Label();
            this.sqlTextBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new global::System.Drawing.Point(8, 10);
            this.nameLabel.Name = "Q";
            this.nameLabel.Size = new global::System.Drawing.Size(38, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = DefineNewViewForm.LabelNameText;
            // 
            // nameTextBox
            // 
            this.nameTextBox.AcceptsReturn = true;
            this.nameTextBox.AcceptsTab = true;
            this.nameTextBox.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right)));
            this.nameTextBox.Location = new global::System.Drawing.Point(70, 7);
            this.nameTextBox.Name = "z";
            this.nameTextBox.Size = new global::System.Drawing.Size(364, 20);
            this.nameTextBox.TabIndex = 1;
            // 
            // sqlLabel
            // 
            this.sqlLabel.AutoSize = true;
            this.sqlLabel.Location = new global::System.Drawing.Point(8, 33);
            this.sqlLabel.Name = "RO";
            this.sqlLabel.Size = new global::System.Drawing.Size(55, 13);
            this.sqlLabel.TabIndex = 2;
            this.sqlLabel.Text = DefineNewViewForm.LabelSqlText;
            // 
            // sqlTextBox
            // 
            this.sqlTextBox.AcceptsReturn = true;
            this.sqlTextBox.AcceptsTab = true;
            this.sqlTextBox.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom)
                        | global::System.Windows.Forms.AnchorStyles.Left)
                        | global::System.Windows.Forms.AnchorStyles.Right)));
            this.sqlTextBox.Location = new global::System.Drawing.Point(69, 33);
            this.sqlTextBox.Multiline = true;
            this.sqlTextBox.Name = "RR";
            this.sqlTextBox.ScrollBars = global::System.Windows.Forms.ScrollBars.Vertical;
            this.sqlTextBox.Size = new global::System.Drawing.Size(365, 194);
            this.sqlTextBox.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new global::System.Drawing.Point(278, 231);
            this.okButton.Name = "RJ";
            this.okButton.Size = new global::System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = DefineNewViewForm.ButtonOkText;
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new global::System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new global::System.Drawing.Point(359, 231);
            this.cancelButton.Name = "RY";
            this.cancelButton.Size = new global::System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = DefineNewViewForm.ButtonCancelText;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // DefineNewViewForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new global::System.Drawing.Size(446, 266);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.sqlTextBox);
            this.Controls.Add(this.sqlLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.nameLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new global::System.Drawing.Size(252, 153);
            this.Name = "TX";
            this.ShowIcon = false;
            this.SizeGripStyle = global::System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = DefineNewViewForm.InfoTitleText;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Validates both inputs, turning each blank field's label red and resetting it otherwise,
        /// then runs the request through the worker dialog. A worker result of OK is not enough to
        /// close the form. For example, a failed request lets the user press Close (worker returns
        /// OK), but IsSucceeded is false, so this form stays open for another attempt.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs args)
        {
            bool missingValue = false;
            ViewRequest request;
            // Trimming here means input of only spaces or newlines counts as missing.
            if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
            {
                missingValue = true;
                if (nameLabel != null)
                {
                    nameLabel.ForeColor = Color.Red;
                }
            }
            else
            {
                nameLabel.ForeColor = SystemColors.ControlText;
            }
            if (string.IsNullOrEmpty(sqlTextBox.Text.Trim()))
            {
                missingValue = true;
                if (sqlLabel != null)
                {
                    sqlLabel.ForeColor = Color.Red;
                }
            }
            else
            {
                sqlLabel.ForeColor = SystemColors.ControlText;
            }
            if (missingValue)
            {
                ShowError(DefineNewViewForm.ErrorParameterRequiredText);
                return;
            }
            // The request gets the untrimmed text; trimming is used only for the blank check.
            request = new ViewRequest(nameTextBox.Text, sqlTextBox.Text);
            try
            {
                // The finally block restores the default cursor even if the modal run throws.
                Cursor.Current = Cursors.WaitCursor;
                if (workerDialog.RunRequest(request) == DialogResult.OK)
                {
                    if (request.IsSucceeded())
                    {
                        DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Lazily creates the manager for base name "DefineNewViewForm" from this assembly and
        /// caches it in the static field, so later calls reuse the same instance.
        /// </summary>
        internal static global::System.Resources.ResourceManager GetResourceManager()
        {
            if (DefineNewViewForm.resourceManager == null)
            {
                DefineNewViewForm.resourceManager = new global::System.Resources.ResourceManager("DefineNewViewForm", typeof(DefineNewViewForm).Assembly);
            }
            return DefineNewViewForm.resourceManager;
        }
        /// <summary>
        /// Shows a modal box owned by this form, using the localized error title and the Hand icon.
        /// </summary>
        private void ShowError(string message)
        {
            MessageBox.Show(this, message, DefineNewViewForm.ErrorTitleText, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }
        /// <summary>
        /// Small modal progress dialog. Its single action button changes meaning with the state:
        /// close idle, cancel while running, or finish once a result exists.
        /// </summary>
        private sealed class WorkerDialog : Form
        {
            private static string WaitingText = DefineNewViewForm.InfoWaitingText;
            private static string FinishedText = DefineNewViewForm.InfoFinishedText;
            private static string AbortingText = DefineNewViewForm.InfoAbortingText;
            private static string IdleText = DefineNewViewForm.InfoIdleText;
            private static string UnknownErrorText = DefineNewViewForm.InfoUnknownErrorText;
            /// <summary>
            /// Read on the UI thread by ActionButton_Click and written by the worker under
            /// syncRoot. The values 0 to 4 are the cases handled in UpdateState.
            /// </summary>
            private int state;
            private SplitContainer splitContainer;
            private Label messageLabel;
            private Button actionButton;
            /// <summary>
            /// The worker holds this lock around each state transition and also passes it as the
            /// sender to requestHandler.
            /// </summary>
            private object syncRoot = new object();
            private Thread workerThread;
            private ViewRequest request;
            private string errorMessage;
            private EventHandler<ViewRequest> requestHandler;
            public WorkerDialog()
            {
                InitializeComponent();
                this.errorMessage = null;
                this.state = 0;
                this.actionButton.Tag = null;
                this.actionButton.Click += this.ActionButton_Click;
            }
            /// <summary>
            /// Stores the request where StartWorker will read it, then blocks in ShowDialog until
            /// the dialog closes with a result.
            /// </summary>
            public DialogResult RunRequest(ViewRequest viewRequest)
            {
                this.request = viewRequest;
                return ShowDialog();
            }
            /// <summary>
            /// The worker starts from OnLoad, once the window handle exists, because its Invoke
            /// calls in UpdateState need a handle to marshal to.
            /// </summary>
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                StartWorker();
            }
            private void StartWorker()
            {
                workerThread = new Thread(DoWork);
                workerThread.Start(request);
            }
            /// <summary>
            /// Runs on the UI thread. It marks the state as aborting and aborts the thread only if
            /// one is recorded, swallowing any exception. After releasing the lock it always ends
            /// in SetAborted, which closes the dialog with Abort.
            /// </summary>
            private void Abort()
            {
                // The worker may hold the lock while it waits on the UI thread, so the UI thread
                // does not block here; it retries once pending UI updates have run.
                if (!Monitor.TryEnter(syncRoot))
                {
                    BeginInvoke(new MethodInvoker(Abort));
                    return;
                }
                try
                {
                    try
                    {
                        state = 2;
                        if (workerThread != null)
                        {
                            workerThread.Abort();
                            // Called on the UI thread, so Invoke here runs the updates directly.
                            UpdateState();
                        }
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
                SetAborted();
            }
            /// <summary>
            /// Called by the worker under syncRoot; it clears any earlier error before showing the
            /// waiting text.
            /// </summary>
            private void SetRunning()
            {
                errorMessage = null;
                state = 1;
                UpdateState();
            }
            private void SetFinished()
            {
                // Clearing the thread reference means a later Abort finds no thread and skips the
                // abort call.
                workerThread = null;
                state = 3;
                UpdateState();
            }
            private void SetFailed()
            {
                workerThread = null;
                state = 4;
                UpdateState();
            }
            /// <summary>
            /// Resets to idle before closing, so the idle text and Finish caption are what the
            /// reused dialog holds next time.
            /// </summary>
            private void SetAborted()
            {
                workerThread = null;
                state = 0;
                UpdateState();
                DialogResult = DialogResult.Abort;
                this.Close();
            }
            /// <summary>
            /// Runs on the background thread. The lock is held only for the transitions, not while
            /// requestHandler runs, so Abort can take the lock during the handler. The outcome is
            /// read from the request after the handler returns.
            /// </summary>
            private void DoWork(object argument)
            {
                ViewRequest viewRequest;
                lock (syncRoot)
                {
                    SetRunning();
                }
                viewRequest = argument as ViewRequest;
                if (this.requestHandler != null)
                {
                    requestHandler(syncRoot, viewRequest);
                }
                lock (syncRoot)
                {
                    if (viewRequest.IsSucceeded())
                    {
                        SetFinished();
                    }
                    else
                    {
                        errorMessage = viewRequest.GetErrorMessage();
                        SetFailed();
                    }
                }
            }
            /// <summary>
            /// Maps the state to a result. Idle returns Ignore, running starts Abort, and aborting
            /// does nothing (the button is also disabled then). Finished and failed both return OK,
            /// so the caller must still check IsSucceeded.
            /// </summary>
            private void ActionButton_Click(object sender, EventArgs e)
            {
                switch (state)
                {
                    case 0:
                        DialogResult = DialogResult.Ignore;
                        Close();
                        break;
                    case 1:
                        Abort();
                        break;
                    case 2:
                        break;
                    case 3:
                    case 4:
                        DialogResult = DialogResult.OK;
                        Close();
                        break;
                }
            }
            private void SetMessage(string message)
            {
                messageLabel.Text = message;
            }
            private void SetAction(bool enabled, string text)
            {
                actionButton.Enabled = enabled;
                actionButton.Text = text;
            }
            /// <summary>
            /// A null or empty message becomes the unknown-error text. The form grows when the
            /// wrapped text needs more room. For example, with the label at 37 and a preferred
            /// height of 60, growth is 60 - 37 + 10 = 33: the form and split container grow by 33
            /// and the label becomes 60. A preferred height of 20 gives -7 and nothing changes; the
            /// dialog never shrinks here.
            /// </summary>
            private void ShowErrorMessage(string message)
            {
                string text;
                int preferredHeight, growth;
                text = string.IsNullOrEmpty(message) ? UnknownErrorText : message;
                messageLabel.Text = string.Format("Error: {0}", text);
                // Measures the wrapped height at the label's current width; a height of 0 leaves
                // the height unconstrained.
                preferredHeight = messageLabel.GetPreferredSize(new Size(messageLabel.Width, 0)).Height;
                growth = preferredHeight - messageLabel.Height + 10;
                if (growth > 0)
                {
                    Height += growth;
                    splitContainer.Height += growth;
                    messageLabel.Height = preferredHeight;
                }
            }
            /// <summary>
            /// Uses Invoke rather than BeginInvoke, so a worker caller blocks, while holding
            /// syncRoot, until the UI thread has applied the message and button. The button stays
            /// enabled in every state except aborting.
            /// </summary>
            private void UpdateState()
            {
                switch (state)
                {
                    case 0:
                        Invoke(new SetMessageDelegate(SetMessage), IdleText);
                        Invoke(new SetActionDelegate(SetAction), true, "&Finish");
                        break;
                    case 1:
                        Invoke(new SetMessageDelegate(SetMessage), WaitingText);
                        Invoke(new SetActionDelegate(SetAction), true, "&Cancel");
                        break;
                    case 2:
                        Invoke(new SetMessageDelegate(SetMessage), AbortingText);
                        Invoke(new SetActionDelegate(SetAction), false, "&Finish");
                        break;
                    case 3:
                        Invoke(new SetMessageDelegate(SetMessage), FinishedText);
                        Invoke(new SetActionDelegate(SetAction), true, "&Finish");
                        break;
                    case 4:
                        // The failed state shows the stored error through ShowErrorMessage instead
                        // of a fixed message, and may resize the dialog.
                        Invoke(new ShowErrorDelegate(ShowErrorMessage), errorMessage);
                        Invoke(new SetActionDelegate(SetAction), true, "&Close");
                        break;
                }
            }
            /// <summary>
            /// The bottom panel is fixed so the button row keeps its height while ShowErrorMessage
            /// grows the message area. The label does not autosize, so its height is set
            /// explicitly.
            /// </summary>
            private void InitializeComponent()
            {
                this.splitContainer = new SplitContainer();
                messageLabel = new Label();
                actionButton = new Button();
                this.splitContainer.Panel1.SuspendLayout();
                this.splitContainer.Panel2.SuspendLayout();
                this.splitContainer.SuspendLayout();
                SuspendLayout();
                // 
                // splitContainer
                // 
                this.splitContainer.FixedPanel = FixedPanel.Panel2;
                this.splitContainer.IsSplitterFixed = true;
                this.splitContainer.Location = new Point(0, 0);
                this.splitContainer.Name = "e";
                this.splitContainer.Orientation = Orientation.Horizontal;
                // 
                // splitContainer.Panel1
                // 
                this.splitContainer.Panel1.BackColor = SystemColors.Window;
                this.splitContainer.Panel1.Controls.Add(messageLabel);
                // 
                // splitContainer.Panel2
                // 
                this.splitContainer.Panel2.Controls.Add(actionButton);
                this.splitContainer.Size = new Size(390, 116);
                this.splitContainer.SplitterDistance = 64;
                this.splitContainer.SplitterWidth = 1;
                this.splitContainer.TabIndex = 0;
                // 
                // messageLabel
                // 
                messageLabel.AutoSize = false;
                messageLabel.Location = new Point(10, 20);
                messageLabel.Name = "J";
                messageLabel.Size = new Size(380, 37);
                messageLabel.TabIndex = 0;
                messageLabel.Text = "";
                // 
                // actionButton
                // 
                actionButton.DialogResult = DialogResult.Cancel;
                actionButton.Location = new Point(294, 11);
                actionButton.Name = "K";
                actionButton.Size = new Size(88, 26);
                actionButton.TabIndex = 2;
                actionButton.Text = "Cancel";
                actionButton.UseVisualStyleBackColor = true;
                // 
                // WorkerDialog
                // 
                this.AutoScaleDimensions = new SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(390, 116);
                Controls.Add(this.splitContainer);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                Name = "Ye";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
                this.Text = DefineNewViewForm.InfoTitleText;
                this.splitContainer.Panel1.ResumeLayout(false);
                this.splitContainer.Panel1.PerformLayout();
                this.splitContainer.Panel2.ResumeLayout(false);
                this.splitContainer.ResumeLayout(false);
                ResumeLayout(false);
            }
            /// <summary>
            /// Typed delegates matching SetMessage, SetAction and ShowErrorMessage, so they can be
            /// passed to Invoke with their arguments.
            /// </summary>
            private delegate void SetMessageDelegate(string message);
            private delegate void SetActionDelegate(bool enabled, string text);
            private delegate void ShowErrorDelegate(string message);
        }
    }
    /// <summary>
    /// Carries the view name and SQL text to the worker. It starts unsucceeded with an empty error
    /// message.
    /// </summary>
    internal class ViewRequest : EventArgs
    {
        private string name;
        private string sqlText;
        private bool succeeded;
        private string errorMessage;
        internal ViewRequest(string viewName, string viewSqlText)
        {
            this.name = viewName;
            sqlText = viewSqlText;
            this.succeeded = false;
            this.errorMessage = "";
        }
        public bool IsSucceeded()
        {
            return succeeded;
        }
        public string GetErrorMessage()
        {
            // Never returns null; a null error becomes an empty string, which ShowErrorMessage
            // then replaces with the unknown-error text.
            return errorMessage == null ? "" : errorMessage;
        }
    }
}
