/*
 * Collects a view name and SQL text. On OK it either flags blank fields or runs the definition
 * through a modal progress dialog. The form closes with DialogResult.OK only when that dialog
 * returns OK and the arguments report success. The single ProgressDialog is built in the
 * constructor and reused for every OK click.
 */
namespace MongoDbProvider
{
    using Forms = System.Windows.Forms;

    internal partial class DefineViewForm : Forms::Form
    {
        private ProgressDialog m_progressForm;

        /// <summary>
        /// Constructs the form and initializes the values.
        /// </summary>
        public DefineViewForm()
        {
            InitializeComponent();
            
            m_progressForm = new ProgressDialog();
        }

        /// <summary>
        /// Validates the input and runs the view definition with progress.
        /// </summary>
        /// <param name="sender">[in] The sender.</param>
        /// <param name="e">[in] The event args.</param>
        private void m_buttonOk_Click(object sender, System.EventArgs e)
        {
            bool hasError = false;

            // Trim makes a whitespace-only entry count as empty. Both fields are checked before
            // anything returns, so each blank label turns red and a corrected one reverts to
            // ControlText.
            if (string.IsNullOrEmpty(m_textBoxName.Text.Trim()))
            {
                hasError = true;
                if (m_labelName != null)
                {
                    m_labelName.ForeColor = System.Drawing.Color.Red;
                }
            }
            else
            {
                m_labelName.ForeColor = System.Drawing.SystemColors.ControlText;
            }

            if (string.IsNullOrEmpty(m_textBoxSqlText.Text.Trim()))
            {
                hasError = true;
                if (m_labelSqlText != null)
                {
                    m_labelSqlText.ForeColor = System.Drawing.Color.Red;
                }
            }
            else
            {
                m_labelSqlText.ForeColor = System.Drawing.SystemColors.ControlText;
            }

            if (hasError)
            {
                ShowError(s_errorParameterRequired);
            }
            else
            {
                // The untrimmed texts are passed, so surrounding whitespace reaches the
                // definition.
                ViewDefinitionArgs args = new ViewDefinitionArgs(m_textBoxName.Text, m_textBoxSqlText.Text);
                try
                {
                    Forms::Cursor.Current = Forms::Cursors.WaitCursor;
                    // Only OK continues. The progress dialog sets OK when its button is pressed
                    // after the work finished or failed. Any other result, such as after
                    // cancelling, returns here and leaves this form open.
                    if (m_progressForm.ShowProgress(args) != Forms::DialogResult.OK)
                    {
                        return;
                    }

                    // A failed run still returns OK from the progress dialog, so this check keeps
                    // the form open for correction.
                    if (args.IsSucceeded())
                    {
                        DialogResult = Forms::DialogResult.OK;
                        Close();
                    }
                }
                finally
                {
                    // This runs in finally, so the early return above also restores the cursor.
                    Forms::Cursor.Current = Forms::Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Shows an error message box.
        /// </summary>
        /// <param name="message">[in] The message.</param>
        private void ShowError(string message)
        {
            Forms::MessageBox.Show(this, message, s_errorTitle, Forms::MessageBoxButtons.OK, Forms::MessageBoxIcon.Hand);
        }
    }
}
