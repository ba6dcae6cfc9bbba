/*
 * Recursively enables or disables a tab page's controls. MeasureUC controls are skipped, and
 * nested TabControls pass the call on to their MyTabPage children. Inside a SingleUC, only the
 * controls within its GroupBoxes are toggled, and any Button named "stopbtn" is left unchanged.
 * Every other control has Enabled set directly.
 */
using OnlineControl.Controls.UserControls;
using System.Windows.Forms;

namespace OnlineControl.Controls.FormControls {

  class MyTabPage : TabPage {
    public void SetEnabled(bool enabled) {
      foreach(Control c in this.Controls) {
        if(!(c is MeasureUC)) {
          if(c is TabControl) {
            foreach(Control w in c.Controls) {
              if(w is MyTabPage) {
                ((MyTabPage)w).SetEnabled(enabled);
              }
            }
          } else if(c is SingleUC) {
            foreach(Control w in c.Controls) {
              if(w is GroupBox) {
                foreach(Control w2 in w.Controls) {
                  if(!(w2 is Button) || w2.Name != "stopbtn") {
                    w2.Enabled = enabled;
                  }
                }
              }
            }
          } else {
            c.Enabled = enabled;
          }
        }
      }
    }
  }
}
