namespace MongoDbProvider
{
    internal partial class DefineViewForm : global::System.Windows.Forms.Form
    {
        private sealed partial class ProgressDialog : global::System.Windows.Forms.Form
        {
            /// <summary>
            /// Constructs the form and initializes the values.
            /// </summary>
            public ProgressDialog()
            {
                // Controls must exist before the constructor sets the button's tag and wires its
                // click handler, so this call comes first.
                this.InitializeComponent();

                m_exceptionText = null;
                // The dialog starts in the initial state, so the button closes it with Ignore
                // until the worker thread reports that it is waiting.
                m_state = STATE_INITIAL;
                m_buttonCancelFinish.Tag = null;
                m_buttonCancelFinish.Click += new global::System.EventHandler(m_buttonCancelFinish_Click);
            }

            /// <summary>
            /// Called to perform the action while displaying progress to the user.
            /// </summary>
            /// <param name="parameters">[in] The parameters.</param>
            /// <returns>The DialogResult - OK indicates success, anything else fail.</returns>
            public global::System.Windows.Forms.DialogResult ShowProgress(
                     ViewDefinitionArgs parameters)
            {
                m_parameters = parameters;
                // Blocks until the dialog closes. OnLoad starts the worker, so the parameters must
                // be stored before this call.
                global::System.Windows.Forms.DialogResult result = this.ShowDialog();
                return result;
            }

            /// <summary>
            /// Indicates whether the form is being loaded.
            /// </summary>
            /// <param name="e">[in] The arguments.</param>
            protected override void OnLoad(global::System.EventArgs e)
            {
                base.OnLoad(e);

                // The worker starts only after base.OnLoad has run, so the window handle exists by
                // the time the worker's UpdateUI calls BeginInvoke.
                this.Execute();
            }

            /// <summary>
            /// Performs the execution.
            /// </summary>
            private void Execute()
            {
                // Set the execution thread.
                m_executeThread = new global::System.Threading.Thread(
                        new global::System.Threading.ParameterizedThreadStart(
                                this.m_executeThreadStart
                        )
                );

                // Start the thread.
                m_executeThread.Start(m_parameters);
            }

            /// <summary>
            /// Cancels the execution.
            /// </summary>
            private void CancelExecution()
            {
                bool lockTaken = false;
                try
                {
                    // The worker takes the same lock around its state changes, so the aborting
                    // state cannot interleave with OnFinished or OnFailed.
                    global::System.Threading.Monitor.Enter(m_lock, ref lockTaken);

                    m_state = STATE_ABORTING;

                    if (m_executeThread != null)
                    {
                        // Thread.Abort raises ThreadAbortException in the worker. The catch below
                        // swallows any exception thrown while aborting or updating the UI.
                        m_executeThread.Abort();

                        this.UpdateUI();
                    }
                }
                catch
                {
                    // Ok.
                }
                finally
                {
                    if (lockTaken)
                    {
                        global::System.Threading.Monitor.Exit(m_lock);
                    }
                }

                // Runs after the lock is released. CancelFinish calls BeginInvoke and Close, which
                // need not run while holding the lock.
                this.CancelFinish();
            }
                
            /// <summary>
            /// Called when waiting.
            /// </summary>
            private void OnWaiting()
            {
                // Clears any error text from an earlier run so a later failure shows only its own
                // message.
                m_exceptionText = null;
                m_state = STATE_WAITING;
                this.UpdateUI();
            }

            /// <summary>
            /// Called when finished.
            /// </summary>
            private void OnFinished()
            {
                // Dropping the thread reference means a later cancel no longer tries to abort a
                // worker that has already ended.
                m_executeThread = null;
                m_state = STATE_FINISHED;
                this.UpdateUI();
            }

            /// <summary>
            /// Called when failed.
            /// </summary>
            private void OnFailed()
            {
                m_executeThread = null;
                m_state = STATE_FAILED;
                this.UpdateUI();
            }

            /// <summary>
            /// Cancel or finish.
            /// </summary>
            private void CancelFinish()
            {
                m_executeThread = null;
                m_state = STATE_INITIAL;
                this.UpdateUI();
                // A cancelled run closes with Abort, which the caller treats as not OK.
                this.DialogResult = global::System.Windows.Forms.DialogResult.Abort;
                this.Close();
            }

            /// <summary>
            /// The thread start function.
            /// </summary>
            /// <param name="parameters">[in] The parameters for the execution.</param>
            private void m_executeThreadStart(object parameters)
            {
                bool lockTaken = false;
                try
                {
                    // Publishes the waiting state under the lock, so a cancel that has already
                    // begun cannot be overwritten out of order.
                    global::System.Threading.Monitor.Enter(m_lock, ref lockTaken);

                    this.OnWaiting();
                }
                finally
                {
                    if (lockTaken)
                    {
                        global::System.Threading.Monitor.Exit(m_lock);
                    }
                }

                // The handler receives the lock object as its sender and runs outside the lock, so
                // a cancel can take the lock while the work is in progress.
                ViewDefinitionArgs args = parameters as ViewDefinitionArgs;
                if (m_perform != null)
                {
                    // Call event.
                    this.m_perform(m_lock, args);
                }

                bool lockTaken2 = false;
                try
                {
                    global::System.Threading.Monitor.Enter(m_lock, ref lockTaken2);
                    
                    // Reads the outcome that the handler recorded in args. If no handler is
                    // attached, args keeps its constructed value of false, so the run is reported
                    // as failed.
                    if (args.IsSucceeded())
                    {
                        this.OnFinished();
                    }
                    else
                    {
                        m_exceptionText = args.GetErrorMessage();
                        
                        this.OnFailed();
                    }
                }
                finally
                {
                    if (lockTaken2)
                    {
                        global::System.Threading.Monitor.Exit(m_lock);
                    }
                }
            }

            /// <summary>
            /// The CancelFinish click handler. Behavior depends on state.
            /// </summary>
            /// <param name="sender">[in] The sender.</param>
            /// <param name="e">[in] The event args.</param>
            private void m_buttonCancelFinish_Click(object sender, global::System.EventArgs e)
            {
                // The state is read without the lock. Because this handler runs on the UI thread,
                // it can see a state that the worker changes immediately afterwards.
                switch (m_state)
                {
                    case STATE_INITIAL:
                        // Closing before any work starts returns Ignore, which the caller treats
                        // as not OK.
                        DialogResult = global::System.Windows.Forms.DialogResult.Ignore;
                        Close();
                        break;
                    case STATE_WAITING:
                        this.CancelExecution();
                        break;
                    case STATE_ABORTING:
                        // Ignore events...
                        break;
                    case STATE_FINISHED:
                    case STATE_FAILED:
                        // Both finished and failed close with OK. The caller must still check
                        // args.IsSucceeded to tell them apart.
                        DialogResult = global::System.Windows.Forms.DialogResult.OK;
                        Close();
                        break;
                    default:
                        break;
                }
            }

            private delegate void SetMessageDelegate(
                     string s);

            /// <summary>
            /// Sets the label text.
            /// </summary>
            /// <param name="text">[in] The text.</param>
            private void SetLabelText(string text)
            {
                this.m_label.Text = text;
            }

            private delegate void SetButtonDelegate(
                     bool enabled,
                     string text);

            /// <summary>
            /// Sets the cancel/finish state.
            /// </summary>
            /// <param name="enabled">enabled [in] Flag to enable.</param>
            /// <param name="text">[in] The text.</param>
            private void SetCancelFinish(bool enabled, string text)
            {
                this.m_buttonCancelFinish.Enabled = enabled;
                m_buttonCancelFinish.Text = text;
            }

            private delegate void ShowErrorDelegate(
                     string s);

            /// <summary>
            /// Sets the text for an error.
            /// </summary>
            /// <param name="exceptionText">[in] The text.</param>
            private void SetErrorText(string exceptionText)
            {
                // Falls back to the resource text for unknown errors when the handler left no
                // message.
                string text = string.IsNullOrEmpty(exceptionText) ? s_notAvailable : exceptionText;

                this.m_label.Text = string.Format("Error: {0}", text);
                
                int preferredHeight = this.m_label.GetPreferredSize(
                        new global::System.Drawing.Size(this.m_label.Width, 0)
                ).Height;

                // Adds a 10 pixel margin. For example, a preferred height of 60 against the
                // current 37 gives an offset of 33, so the form, the split container and the label
                // all grow by that amount. The dialog never shrinks.
                int offset = preferredHeight - this.m_label.Height + 10;
                if (offset > 0)
                {
                    Height += offset;
                    m_splitContainer.Height += offset;

                    this.m_label.Height = preferredHeight;
                }
            }

            /// <summary>
            /// Updates the user interface.
            /// </summary>
            private void UpdateUI()
            {
                // Copies the state once so a single switch drives both the label and the button.
                // Every branch marshals through BeginInvoke because the worker thread calls this
                // method, possibly while holding the lock, and must not wait on the UI thread.
                int state = m_state;
                switch (state)
                {
                    case STATE_INITIAL:
                        SetMessageDelegate df1 = new SetMessageDelegate(this.SetLabelText);
                        this.BeginInvoke(df1, s_initialText);
                        SetButtonDelegate df2 = new SetButtonDelegate(this.SetCancelFinish);
                        this.BeginInvoke(df2, true, "&Finish");
                        break;
                    case STATE_WAITING:
                        SetMessageDelegate df3 = new SetMessageDelegate(this.SetLabelText);
                        this.BeginInvoke(df3, s_waitingText);
                        SetButtonDelegate df4 = new SetButtonDelegate(this.SetCancelFinish);
                        this.BeginInvoke(df4, true, "&Cancel");
                        break;
                    case STATE_ABORTING:
                        SetMessageDelegate df5 = new SetMessageDelegate(this.SetLabelText);
                        this.BeginInvoke(df5, s_abortText);
                        SetButtonDelegate df6 = new SetButtonDelegate(this.SetCancelFinish);
                        this.BeginInvoke(df6, false, "&Finish");
                        break;
                    case STATE_FINISHED:
                        SetMessageDelegate df7 = new SetMessageDelegate(this.SetLabelText);
                        this.BeginInvoke(df7, s_finishedText);
                        SetButtonDelegate df8 = new SetButtonDelegate(this.SetCancelFinish);
                        this.BeginInvoke(df8, true, "&Finish");
                        break;
                    case STATE_FAILED:
                        ShowErrorDelegate df9 = new ShowErrorDelegate(this.SetErrorText);
                        this.BeginInvoke(df9, m_exceptionText);
                        SetButtonDelegate df10 = new SetButtonDelegate(this.SetCancelFinish);
                        this.BeginInvoke(df10, true, "&Close");
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
