/*
 * A dialog window that shows a filtered property grid above OK and Cancel buttons and reports the
 * user's choice through DialogResult. A Test Connection button forwards its click to
 * testConnectionHandler whenever that handler is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Data.CData.Sql;
using System.Data.CData.DDP;
using System.Data.CData.Common;

namespace SqlFunctions
{
    class ConnectionStringForm : Form
    {
		private EventHandler testConnectionHandler;
		private Button okButton, cancelButton, testConnectionButton;
		private FilteredPropertyGrid propertyGrid;

		public ConnectionStringForm() : this(false) { }

		/// <summary>
		/// The Test Connection button is created in every case; the flag only sets whether it is
		/// visible, and the parameterless constructor hides it.
		/// </summary>
		public ConnectionStringForm(bool pEnableTestingConn) {
			this.InitializeComponent();
			this.testConnectionButton.Visible = pEnableTestingConn;
		}
		
		private void OkButton_Click(object pSender, EventArgs pE) {
			this.DialogResult = DialogResult.OK;
			this.Close();
        }

		private void TestConnectionButton_Click(object pSender, EventArgs pE) {
			if (this.testConnectionHandler != null) {
				this.testConnectionHandler(this, pE);
			}
		}

        private void CancelButton_Click(object pSender, EventArgs pE) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.testConnectionButton = new System.Windows.Forms.Button();
			this.propertyGrid = new SqlFunctions.FilteredPropertyGrid();
			this.SuspendLayout();
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(194, 365);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.OkButton_Click);
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(275, 365);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			this.testConnectionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.testConnectionButton.Location = new System.Drawing.Point(12, 365);
            this.testConnectionButton.Name = "testConnectionButton";
            this.testConnectionButton.Size = new System.Drawing.Size(100, 23);
            this.testConnectionButton.TabIndex = 0;
            this.testConnectionButton.Text = "Test Connection";
            this.testConnectionButton.UseVisualStyleBackColor = true;
			this.testConnectionButton.Click += new System.EventHandler(this.TestConnectionButton_Click);
			this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertyGrid.Location = new System.Drawing.Point(12, 12);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(338, 347);
            this.propertyGrid.TabIndex = 1;
			this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(362, 396);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.testConnectionButton);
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
