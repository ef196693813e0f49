/*
 * Modal dialog that shows a PasswordAwareGrid above OK, Cancel and an optional Test Connection
 * button. OK and Cancel set DialogResult and close, so a caller using ShowDialog reads the outcome
 * from its return value. Enter maps to OK and Escape to Cancel through AcceptButton and
 * CancelButton. Test Connection only forwards its click to TestConnectionHandler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CData;
using System.Data.Common;
using System.Security;

namespace SqlFunctions
{
    internal class ConnectionTestForm : Form
    {

        #region Properties

        //
        // Test connection event
        //
        private EventHandler TestConnectionHandler;

        private Button btnOk;
        private Button btnCancel;
        /// <summary>
        /// Hidden unless the constructor receives true; anchored bottom-left so it stays in the
        /// corner when the dialog is resized.
        /// </summary>
        private Button bTestConnection;
        private PasswordAwareGrid dataControl;
		
        #endregion

        #region Constructor
			
        //
        // Constructor defaults to hiding the 'Test connection'
        //
        public ConnectionTestForm()
            : this(false)
        { }

        //
        // Constructor with the test connection button visibility
        //
        public ConnectionTestForm(bool showTestConnection)
        {
            // Set up controls
            this.InitializeComponent();

            // Set the test connection button visibility
            this.bTestConnection.Visible = showTestConnection;
        }
        #endregion

        #region Event handlers

        //
        // Ok button was clicked
        //
        private void btnOk_Click(object sender, EventArgs e)
        {
            // DialogResult is set before Close so ShowDialog returns OK rather than the Cancel a
            // plain close of a modal form reports.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        //
        // Test connection was clicked
        //
        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            if (this.TestConnectionHandler != null)
                this.TestConnectionHandler(this, e);
        }

        //
        // Cancel button was clicked
        //
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion

		#region Dispose

        //
        // Cleanup controls
        //
        protected override void Dispose(bool disposing)
        {
            // Child controls in Controls are disposed by base.Dispose; this step only releases the
            // designer container when one exists.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        private IContainer components = null;
		#endregion

		#region Initiatlize Components

        //
        // Set up objects and layout
        //
        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.bTestConnection = new System.Windows.Forms.Button();
            this.dataControl = new PasswordAwareGrid();
            this.SuspendLayout();
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(194, 365);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(275, 365);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.bTestConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bTestConnection.Location = new System.Drawing.Point(12, 365);
            this.bTestConnection.Name = "bTestConnection";
            this.bTestConnection.Size = new System.Drawing.Size(100, 23);
            this.bTestConnection.TabIndex = 0;
            this.bTestConnection.Text = "Test Connection";
            this.bTestConnection.UseVisualStyleBackColor = true;
            this.bTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            this.dataControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataControl.Location = new System.Drawing.Point(12, 12);
            this.dataControl.Name = "dataControl";
            this.dataControl.Size = new System.Drawing.Size(338, 347);
            this.dataControl.TabIndex = 1;
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(362, 396);
            this.Controls.Add(this.dataControl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.bTestConnection);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionTestForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Connection String";
            this.ResumeLayout(false);
        }
		#endregion
    }
}
