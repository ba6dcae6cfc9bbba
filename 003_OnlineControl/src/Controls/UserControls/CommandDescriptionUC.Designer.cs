namespace OnlineControl.Controls.UserControls
{
  partial class CommandDescriptionUC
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
      this.dataGridView = new System.Windows.Forms.DataGridView();
      this.ColumnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnCommand = new System.Windows.Forms.DataGridViewTextBoxColumn();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // dataGridView
      // 
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToResizeRows = false;
      this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnDescription,
            this.ColumnCommand});
      this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.dataGridView.Location = new System.Drawing.Point(0, 0);
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.Size = new System.Drawing.Size(846, 376);
      this.dataGridView.TabIndex = 0;
      // 
      // ColumnDescription
      // 
      this.ColumnDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.ColumnDescription.HeaderText = "Description";
      this.ColumnDescription.MinimumWidth = 50;
      this.ColumnDescription.Name = "ColumnDescription";
      this.ColumnDescription.ReadOnly = true;
      // 
      // ColumnCommand
      // 
      this.ColumnCommand.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.ColumnCommand.HeaderText = "Command";
      this.ColumnCommand.MinimumWidth = 50;
      this.ColumnCommand.Name = "ColumnCommand";
      this.ColumnCommand.ReadOnly = true;
      // 
      // CommandDescriptionUC
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.dataGridView);
      this.Name = "CommandDescriptionUC";
      this.Size = new System.Drawing.Size(846, 376);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.DataGridView dataGridView;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDescription;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCommand;
  }
}
