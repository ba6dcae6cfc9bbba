namespace OnlineControl.Controls.UserControls
{
  partial class CalibrationUC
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

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.Getbtn = new System.Windows.Forms.Button();
      this.Setbtn = new System.Windows.Forms.Button();
      this.Constview = new System.Windows.Forms.DataGridView();
      this.lblCaption = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.Constview)).BeginInit();
      this.SuspendLayout();
      // 
      // Getbtn
      // 
      this.Getbtn.Location = new System.Drawing.Point(3, 3);
      this.Getbtn.Name = "Getbtn";
      this.Getbtn.Size = new System.Drawing.Size(75, 23);
      this.Getbtn.TabIndex = 0;
      this.Getbtn.Text = "button1";
      this.Getbtn.UseVisualStyleBackColor = true;
      // 
      // Setbtn
      // 
      this.Setbtn.Location = new System.Drawing.Point(4, 33);
      this.Setbtn.Name = "Setbtn";
      this.Setbtn.Size = new System.Drawing.Size(75, 23);
      this.Setbtn.TabIndex = 1;
      this.Setbtn.Text = "button1";
      this.Setbtn.UseVisualStyleBackColor = true;
      // 
      // Constview
      // 
      this.Constview.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.Constview.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.Constview.Location = new System.Drawing.Point(0, 0);
      this.Constview.Name = "Constview";
      this.Constview.ReadOnly = true;
      this.Constview.Size = new System.Drawing.Size(166, 90);
      this.Constview.TabIndex = 2;
      this.Constview.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.Constview_CellEndEdit);
      this.Constview.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.Constview_EditingControlShowing);
      // 
      // lblCaption
      // 
      this.lblCaption.AutoSize = true;
      this.lblCaption.Location = new System.Drawing.Point(3, 93);
      this.lblCaption.Name = "lblCaption";
      this.lblCaption.Size = new System.Drawing.Size(35, 13);
      this.lblCaption.TabIndex = 3;
      this.lblCaption.Text = "label1";
      // 
      // CalibrationUC
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lblCaption);
      this.Controls.Add(this.Constview);
      this.Controls.Add(this.Setbtn);
      this.Controls.Add(this.Getbtn);
      this.Name = "CalibrationUC";
      this.Size = new System.Drawing.Size(166, 150);
      this.SizeChanged += new System.EventHandler(this.CalibrationUC_SizeChanged);
      ((System.ComponentModel.ISupportInitialize)(this.Constview)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button Getbtn;
    private System.Windows.Forms.Button Setbtn;
    private System.Windows.Forms.DataGridView Constview;
    private System.Windows.Forms.Label lblCaption;
  }
}
