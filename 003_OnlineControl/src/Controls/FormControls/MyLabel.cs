/*
 * Label that, for the "single" function type, listens to the view's Values event and shows
 * values[1] whenever the function name equals its Name.
 */
using System.Windows.Forms;
using OnlineControl.Controls;


namespace OnlineControl.Controls.FormControls {
  class MyLabel : Label {
    public MyLabel(IOnlineView view, string functionType) {
      if (functionType == "single") {
        view.Values += SetSingleValue;
      }
    }

    public void SetSingleValue(object sender, string command, string functionName, object[] values) {
      if (values != null && functionName == this.Name) {
        this.Text = values[1].ToString();
      }
    }
  }
}
