namespace MongoDbProvider
{
    partial class DefineViewForm
    {
        private global::System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private global::System.Windows.Forms.Label m_labelName;
        private global::System.Windows.Forms.TextBox m_textBoxName;
        private global::System.Windows.Forms.Label m_labelSqlText;
        private global::System.Windows.Forms.TextBox m_textBoxSqlText;
        private global::System.Windows.Forms.Button m_buttonOk;
        private global::System.Windows.Forms.Button m_buttonCancel;

        private void InitializeComponent()
        {
            this.m_labelName = new global::System.Windows.Forms.Label();
            this.m_textBoxName = new global::System.Windows.Forms.TextBox();
            this.m_labelSqlText = new global::System.Windows.Forms.Label();
            this.m_textBoxSqlText = new global::System.Windows.Forms.TextBox();
            this.m_buttonOk = new global::System.Windows.Forms.Button();
            this.m_buttonCancel = new global::System.Windows.Forms.Button();
            this.SuspendLayout();

            this.m_labelName.AutoSize = true;
            this.m_labelName.Location = new global::System.Drawing.Point(8, 10);
            this.m_labelName.Name = "m_labelName";
            this.m_labelName.Size = new global::System.Drawing.Size(38, 13);
            this.m_labelName.TabIndex = 0;
            this.m_labelName.Text = s_nameText;
            this.m_textBoxName.AcceptsReturn = true;
            this.m_textBoxName.AcceptsTab = true;
            this.m_textBoxName.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left)
                        | global::System.Windows.Forms.AnchorStyles.Right));
            this.m_textBoxName.Location = new global::System.Drawing.Point(70, 7);
            this.m_textBoxName.Name = "m_textBoxName";
            this.m_textBoxName.Size = new global::System.Drawing.Size(364, 20);
            this.m_textBoxName.TabIndex = 1;

            this.m_labelSqlText.AutoSize = true;
            this.m_labelSqlText.Location = new global::System.Drawing.Point(8, 33);
            this.m_labelSqlText.Name = "m_labelSqlText";
            this.m_labelSqlText.Size = new global::System.Drawing.Size(55, 13);
            this.m_labelSqlText.TabIndex = 2;
            this.m_labelSqlText.Text = s_sqlText;
            this.m_textBoxSqlText.AcceptsReturn = true;
            this.m_textBoxSqlText.AcceptsTab = true;
            this.m_textBoxSqlText.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom)
                        | global::System.Windows.Forms.AnchorStyles.Left)
                        | global::System.Windows.Forms.AnchorStyles.Right)));
            this.m_textBoxSqlText.Location = new global::System.Drawing.Point(69, 33);
            this.m_textBoxSqlText.Multiline = true;
            this.m_textBoxSqlText.Name = "m_textBoxSqlText";
            this.m_textBoxSqlText.ScrollBars = global::System.Windows.Forms.ScrollBars.Vertical;
            this.m_textBoxSqlText.Size = new global::System.Drawing.Size(365, 194);
            this.m_textBoxSqlText.TabIndex = 3;

            this.m_buttonOk.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right)));
            this.m_buttonOk.Location = new global::System.Drawing.Point(278, 231);
            this.m_buttonOk.Name = "m_buttonOk";
            this.m_buttonOk.Size = new global::System.Drawing.Size(75, 23);
            this.m_buttonOk.TabIndex = 4;
            this.m_buttonOk.Text = s_okString;
            this.m_buttonOk.UseVisualStyleBackColor = true;
            this.m_buttonOk.Click += new global::System.EventHandler(this.m_buttonOk_Click);

            this.m_buttonCancel.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right)));
            this.m_buttonCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.m_buttonCancel.Location = new global::System.Drawing.Point(359, 231);
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.Size = new global::System.Drawing.Size(75, 23);
            this.m_buttonCancel.TabIndex = 5;
            this.m_buttonCancel.Text = s_cancelString;
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            this.AcceptButton = this.m_buttonOk;
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_buttonCancel;
            this.ClientSize = new global::System.Drawing.Size(446, 266);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonOk);
            this.Controls.Add(this.m_textBoxSqlText);
            this.Controls.Add(this.m_labelSqlText);
            this.Controls.Add(this.m_textBoxName);
            this.Controls.Add(this.m_labelName);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new global::System.Drawing.Size(252, 153);
            this.Name = "DefineNewViewForm";
            this.ShowIcon = false;
            this.SizeGripStyle = global::System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = s_title;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
