/*
 * Chart subclass that swallows any exception thrown by the base chart's mouse-move and mouse-down
 * handling, so those events never pass an error on to the form. It creates a components container
 * in InitializeComponent and disposes it before the base chart when disposed with disposing true.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace OnlineControl.Controls.FormControls {
  public class MyChart : Chart {
    private IContainer components;

    public MyChart() {
      InitializeComponent();
    }

    protected override void OnPaint(PaintEventArgs pe) {
      base.OnPaint(pe);
    }

    protected override void OnMouseMove(MouseEventArgs e) {
      try {
        base.OnMouseMove(e);
      } catch {

      }
    }

    protected override void OnMouseDown(MouseEventArgs e) {
      try {
        base.OnMouseDown(e);
      } catch {

      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
    }
  }
}
