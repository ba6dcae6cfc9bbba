/*
 * Text box bound both ways to a MyTrackBar. Typed digits within the bar's Minimum..Maximum are
 * pushed to the bar with this box as the changer. The bar's change event rewrites the text unless
 * this box caused the change.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace OnlineControl.Controls.FormControls {
  class MyTextBox : TextBox {
    private MyTrackBar _bar;

    public MyTextBox(MyTrackBar bar) {
      _bar = bar;
      this.Text = _bar.Value.ToString();
      _bar.ValueChangedWithChanger += trackBar_ValueChanged;
      this.TextChanged += textBox_TextChanged;
    }

    private void textBox_TextChanged(object sender, EventArgs e) {
      // Any non-digit shows a warning and leaves the bar untouched. Empty text or an out-of-range
      // number, such as 150 with Maximum 100, is silently ignored.
      if (Regex.IsMatch(this.Text, "[^0-9]")) {
        MessageBox.Show("Only numbers");
      } else if (int.TryParse(this.Text, out int value) && value >= _bar.Minimum && value <= _bar.Maximum) {
        _bar.SetValue(value, this);
      }
    }

    private void trackBar_ValueChanged(object sender, EventArgs e) {
      // Skipping changes this box caused keeps the text from being rewritten while the user types.
      if (!((MyTrackBar.MyTrackBardEventArgs)e).Changer.Equals(this)) {
        this.Text = _bar.Value.ToString();
      }
    }
  }
}
