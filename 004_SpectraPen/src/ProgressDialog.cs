/*
 * Shows a small always-on-top window with an endless marquee bar and a status line. Cancel only
 * raises Canceled and leaves any stopping to its subscribers, while Hide just hides the window
 * without notifying anyone.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SpectraPen
{
    public class ProgressDialog : System.Windows.Forms.Form
    {
        private IContainer components;
        private ProgressBar progressBar1;
        private Label label1;
        private Button BHide;
        private Button BCancel;

        public event EventHandler<EventArgs> Canceled;

        public ProgressDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only; sets the status text shown below the bar.
        /// </summary>
        public string ChangeLabel
        {
            set
            {
                label1.Text = value;
            }
        }

        private void BCancel_Click(object sender, EventArgs e)
        {
            // With no subscriber the click does nothing and the dialog stays open.
            if (Canceled != null)
            {
                Canceled(this, e);
            }
        }

        private void BHide_Click(object sender, EventArgs e)
        {
            Hide();
        }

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
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.BHide = new System.Windows.Forms.Button();
            this.BCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(48, 12);
            this.progressBar1.MarqueeAnimationSpeed = 50;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(156, 40);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(45, 63);
            this.label1.MinimumSize = new System.Drawing.Size(156, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(156, 13);
            this.label1.TabIndex = 1;
            // 
            // BHide
            // 
            this.BHide.Location = new System.Drawing.Point(48, 84);
            this.BHide.Name = "BHide";
            this.BHide.Size = new System.Drawing.Size(75, 23);
            this.BHide.TabIndex = 2;
            this.BHide.Text = "Hide";
            this.BHide.UseVisualStyleBackColor = true;
            this.BHide.Click += new System.EventHandler(this.BHide_Click);
            // 
            // BCancel
            // 
            this.BCancel.Location = new System.Drawing.Point(129, 84);
            this.BCancel.Name = "BCancel";
            this.BCancel.Size = new System.Drawing.Size(75, 23);
            this.BCancel.TabIndex = 3;
            this.BCancel.Text = "Cancel";
            this.BCancel.UseVisualStyleBackColor = true;
            this.BCancel.Click += new System.EventHandler(this.BCancel_Click);
            // 
            // ProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(236, 119);
            this.ControlBox = false;
            this.Controls.Add(this.BCancel);
            this.Controls.Add(this.BHide);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
