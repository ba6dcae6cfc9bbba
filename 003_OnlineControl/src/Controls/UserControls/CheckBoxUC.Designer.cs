namespace OnlineControl.Controls.UserControls
{
  partial class CheckBoxUC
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
      this.SuspendLayout();
      // 
      // CheckBoxUC
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "CheckBoxUC";
      this.SizeChanged += new System.EventHandler(this.CheckBoxUC_SizeChanged);
      this.ResumeLayout(false);
    }

    #endregion
  }
}
