/*
 * A modal dialog with a connection-string text box, OK and Cancel buttons and an optional Test
 * Connection button. OK and Cancel set DialogResult and close the form, and Test passes the click
 * to testConnectionHandler when one is set.
 */
namespace RedshiftProvider
{
	using System;
	using System.Windows.Forms;

	internal class ConnectionStringForm : Form
	{
		private EventHandler testConnectionHandler;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button testButton;
		private ConnectionStringTextBox connectionStringTextBox;

		/// <summary>
		/// The parameterless form hides the Test Connection button.
		/// </summary>
		public ConnectionStringForm() : this(false)
		{
		}

		private System.ComponentModel.IContainer components = null;

		public ConnectionStringForm(bool showTestButton)
		{
			InitializeComponent();
			testButton.Visible = showTestButton;
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void OnTestClick(object sender, EventArgs e)
		{
			// When no handler is set, clicking Test does nothing.
			if (testConnectionHandler != null)
			{
				testConnectionHandler(this, e);
			}
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if ((disposing) && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.testButton = new System.Windows.Forms.Button();
			this.connectionStringTextBox = new RedshiftProvider.ConnectionStringTextBox();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(194, 365);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.OnOkClick);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(275, 365);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 0;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// testButton
			// 
			this.testButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.testButton.Location = new System.Drawing.Point(12, 365);
			this.testButton.Name = "testButton";
			this.testButton.Size = new System.Drawing.Size(100, 23);
			this.testButton.TabIndex = 0;
			this.testButton.Text = "Test Connection";
			this.testButton.UseVisualStyleBackColor = true;
			this.testButton.Click += new System.EventHandler(this.OnTestClick);
			// 
			// connectionStringTextBox
			// 
			this.connectionStringTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.connectionStringTextBox.Location = new System.Drawing.Point(12, 12);
			this.connectionStringTextBox.Name = "connectionStringTextBox";
			this.connectionStringTextBox.Size = new System.Drawing.Size(338, 347);
			this.connectionStringTextBox.TabIndex = 1;
			// 
			// ConnectionStringForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(362, 396);
			this.Controls.Add(this.connectionStringTextBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.testButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectionStringForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Connection String";
			this.ResumeLayout(false);
		}
	}
}
