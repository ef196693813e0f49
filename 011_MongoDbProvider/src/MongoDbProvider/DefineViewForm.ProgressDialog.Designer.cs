namespace MongoDbProvider
{
    partial class DefineViewForm
    {
        private sealed partial class ProgressDialog : global::System.Windows.Forms.Form
        {
            private const int STATE_INITIAL = 0;
            private const int STATE_WAITING = 1;
            private const int STATE_ABORTING = 2;
            private const int STATE_FINISHED = 3;
            private const int STATE_FAILED = 4;

            private global::System.Threading.Thread m_executeThread = null;
            private object m_lock = new object();
            private int m_state = 0;
            private string m_exceptionText = null;
            private ViewDefinitionArgs m_parameters = null;
            private global::System.EventHandler<ViewDefinitionArgs> m_perform = null;
            private static string s_waitingText = DefineViewForm.s_waitingTitle;
            private static string s_finishedText = DefineViewForm.s_finishedTitle;
            private static string s_abortText = DefineViewForm.s_abortTitle;
            private static string s_initialText = DefineViewForm.s_initialTitle;
            private static string s_notAvailable = DefineViewForm.s_unknownErrorString;

            private global::System.Windows.Forms.SplitContainer m_splitContainer;
            private global::System.Windows.Forms.Label m_label;
            private global::System.Windows.Forms.Button m_buttonCancelFinish;

            private void InitializeComponent()
            {
                this.m_splitContainer = new global::System.Windows.Forms.SplitContainer();
                this.m_label = new global::System.Windows.Forms.Label();
                this.m_buttonCancelFinish = new global::System.Windows.Forms.Button();
                this.m_splitContainer.Panel1.SuspendLayout();
                this.m_splitContainer.Panel2.SuspendLayout();
                this.m_splitContainer.SuspendLayout();
                this.SuspendLayout();

                this.m_splitContainer.FixedPanel = global::System.Windows.Forms.FixedPanel.Panel2;
                this.m_splitContainer.IsSplitterFixed = true;
                this.m_splitContainer.Location = new global::System.Drawing.Point(0, 0);
                this.m_splitContainer.Name = "m_splitContainer";
                this.m_splitContainer.Orientation = global::System.Windows.Forms.Orientation.Horizontal;
                this.m_splitContainer.Panel1.BackColor = global::System.Drawing.SystemColors.Window;
                this.m_splitContainer.Panel1.Controls.Add(this.m_label);
                this.m_splitContainer.Panel2.Controls.Add(this.m_buttonCancelFinish);
                this.m_splitContainer.Size = new global::System.Drawing.Size(390, 116);
                this.m_splitContainer.SplitterDistance = 64;
                this.m_splitContainer.SplitterWidth = 1;
                this.m_splitContainer.TabIndex = 0;

                this.m_label.AutoSize = false;
                this.m_label.Location = new global::System.Drawing.Point(10, 20);
                this.m_label.Name = "m_label";
                this.m_label.Size = new global::System.Drawing.Size(380, 37);
                this.m_label.TabIndex = 0;
                this.m_label.Text = s_waitingText;

                this.m_buttonCancelFinish.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
                this.m_buttonCancelFinish.Location = new global::System.Drawing.Point(294, 11);
                this.m_buttonCancelFinish.Name = "m_buttonCancelFinish";
                this.m_buttonCancelFinish.Size = new global::System.Drawing.Size(88, 26);
                this.m_buttonCancelFinish.TabIndex = 2;
                this.m_buttonCancelFinish.Text = "Cancel";
                this.m_buttonCancelFinish.UseVisualStyleBackColor = true;

                this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
                this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
                this.ClientSize = new global::System.Drawing.Size(390, 116);
                this.Controls.Add(this.m_splitContainer);
                this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "ExecutionProgressForm";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
                this.Text = DefineViewForm.s_title;

                this.m_splitContainer.Panel1.ResumeLayout(false);
                this.m_splitContainer.Panel1.PerformLayout();
                this.m_splitContainer.Panel2.ResumeLayout(false);
                this.m_splitContainer.ResumeLayout(false);
                this.ResumeLayout(false);
            }
        }
    }
}
