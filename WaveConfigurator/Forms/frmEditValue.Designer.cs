namespace WaveConfigurator.Forms
{
    partial class frmEditValue
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblCurrentValue = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cbxNewValue = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gbxPropertyValue = new System.Windows.Forms.GroupBox();
            this.lblValidRange = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.gbxPropertyValue.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Current Value";
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(76, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "New Value";
            // 
            // lblCurrentValue
            // 
            this.lblCurrentValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblCurrentValue.AutoSize = true;
            this.lblCurrentValue.Location = new System.Drawing.Point(141, 11);
            this.lblCurrentValue.Name = "lblCurrentValue";
            this.lblCurrentValue.Size = new System.Drawing.Size(101, 13);
            this.lblCurrentValue.TabIndex = 3;
            this.lblCurrentValue.Text = "CURRENT_VALUE";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(144, 153);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(225, 153);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // cbxNewValue
            // 
            this.cbxNewValue.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbxNewValue.FormattingEnabled = true;
            this.cbxNewValue.Location = new System.Drawing.Point(141, 44);
            this.cbxNewValue.Name = "cbxNewValue";
            this.cbxNewValue.Size = new System.Drawing.Size(132, 21);
            this.cbxNewValue.TabIndex = 0;
            this.cbxNewValue.TextChanged += new System.EventHandler(this.cbxNewValue_TextChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbxNewValue, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblCurrentValue, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 19);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(276, 73);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // gbxPropertyValue
            // 
            this.gbxPropertyValue.Controls.Add(this.lblValidRange);
            this.gbxPropertyValue.Controls.Add(this.tableLayoutPanel1);
            this.gbxPropertyValue.Location = new System.Drawing.Point(12, 12);
            this.gbxPropertyValue.Name = "gbxPropertyValue";
            this.gbxPropertyValue.Size = new System.Drawing.Size(288, 135);
            this.gbxPropertyValue.TabIndex = 8;
            this.gbxPropertyValue.TabStop = false;
            this.gbxPropertyValue.Text = "PROPERTY_VALUE";
            // 
            // lblValidRange
            // 
            this.lblValidRange.AutoSize = true;
            this.lblValidRange.Location = new System.Drawing.Point(7, 99);
            this.lblValidRange.Name = "lblValidRange";
            this.lblValidRange.Size = new System.Drawing.Size(82, 13);
            this.lblValidRange.TabIndex = 8;
            this.lblValidRange.Text = "VALID_RANGE";
            // 
            // frmEditValue
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(310, 188);
            this.Controls.Add(this.gbxPropertyValue);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmEditValue";
            this.Text = "Edit Value";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.gbxPropertyValue.ResumeLayout(false);
            this.gbxPropertyValue.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblCurrentValue;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox cbxNewValue;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox gbxPropertyValue;
        private System.Windows.Forms.Label lblValidRange;
    }
}
