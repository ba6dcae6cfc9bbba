namespace OnlineControl
{
	partial class RepeatSetingsForm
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
			this.checkBoxSettings = new System.Windows.Forms.CheckBox();
			this.groupBoxSettings = new System.Windows.Forms.GroupBox();
			this.labelRepeat = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.numUpDownTime = new System.Windows.Forms.NumericUpDown();
			this.groupBoxSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpDownTime)).BeginInit();
			this.SuspendLayout();
			// 
			// checkBoxSettings
			// 
			this.checkBoxSettings.AutoSize = true;
			this.checkBoxSettings.Location = new System.Drawing.Point(12, 12);
			this.checkBoxSettings.Name = "checkBoxSettings";
			this.checkBoxSettings.Size = new System.Drawing.Size(81, 17);
			this.checkBoxSettings.TabIndex = 0;
			this.checkBoxSettings.Text = "Use setings";
			this.checkBoxSettings.UseVisualStyleBackColor = true;
			this.checkBoxSettings.CheckedChanged += new System.EventHandler(this.checkBoxSettings_CheckedChanged);
			// 
			// groupBoxSettings
			// 
			this.groupBoxSettings.Controls.Add(this.numUpDownTime);
			this.groupBoxSettings.Controls.Add(this.labelRepeat);
			this.groupBoxSettings.Location = new System.Drawing.Point(12, 35);
			this.groupBoxSettings.Name = "groupBoxSettings";
			this.groupBoxSettings.Size = new System.Drawing.Size(161, 67);
			this.groupBoxSettings.TabIndex = 1;
			this.groupBoxSettings.TabStop = false;
			this.groupBoxSettings.Text = "Settings";
			// 
			// labelRepeat
			// 
			this.labelRepeat.AutoSize = true;
			this.labelRepeat.Location = new System.Drawing.Point(6, 19);
			this.labelRepeat.Name = "labelRepeat";
			this.labelRepeat.Size = new System.Drawing.Size(88, 13);
			this.labelRepeat.TabIndex = 2;
			this.labelRepeat.Text = "Repeat after [ms]";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(99, 8);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// numUpDownTime
			// 
			this.numUpDownTime.Location = new System.Drawing.Point(9, 35);
			this.numUpDownTime.Name = "numUpDownTime";
			this.numUpDownTime.Size = new System.Drawing.Size(85, 20);
			this.numUpDownTime.TabIndex = 3;
			// 
			// RepeatSetingsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(185, 112);
			this.Controls.Add(this.groupBoxSettings);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkBoxSettings);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SetingsForm";
			this.groupBoxSettings.ResumeLayout(false);
			this.groupBoxSettings.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpDownTime)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.GroupBox groupBoxSettings;
		private System.Windows.Forms.Label labelRepeat;
		private System.Windows.Forms.Button buttonOK;
		public System.Windows.Forms.CheckBox checkBoxSettings;
		private System.Windows.Forms.NumericUpDown numUpDownTime;
	}
}
