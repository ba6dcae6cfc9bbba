/*
 * Loads the stored settings into its controls when constructed. On OK, Save checks the separator,
 * writes every value back through Setting and passes the new separator to the owning MainForm.
 * Cancel closes without writing anything.
 */
using System;
using System.Windows.Forms;

namespace SpectraPen.Form
{
    /// <summary>
    /// Auto erase after download, repeated memory read and its interval, and the list separator;
    /// stored through Setting.
    /// </summary>
    public class SettingsFrom : System.Windows.Forms.Form
    {
        private readonly MainForm owner;
        private readonly CheckBox autoErase = new CheckBox { Text = "Erase memory after download", Top = 10, Left = 10, Width = 250 };
        private readonly CheckBox repeat = new CheckBox { Text = "Repeat memory read every [s]", Top = 40, Left = 10, Width = 200 };
        /// <summary>
        /// NumericUpDown throws when Value is set outside Minimum to Maximum, which is why the
        /// stored interval is clamped before it is shown.
        /// </summary>
        private readonly NumericUpDown interval = new NumericUpDown { Top = 40, Left = 215, Width = 60, Minimum = 1, Maximum = 3600 };
        private readonly TextBox separator = new TextBox { Name = "separator", Top = 70, Left = 130, Width = 30 };

        public SettingsFrom(MainForm owner)
        {
            this.owner = owner;
            Text = "Settings";
            ClientSize = new System.Drawing.Size(300, 140);
            var label = new Label { Text = "List separator", Top = 73, Left = 10, Width = 110 };
            var ok = new Button { Text = "OK", Top = 105, Left = 10 };
            ok.Click += Save;
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Top = 105, Left = 100 };
            Controls.AddRange(new Control[] { autoErase, repeat, interval, label, separator, ok, cancel });
            // There is no AcceptButton, so Enter in a field does not run Save.
            CancelButton = cancel;

            autoErase.Checked = Setting.ReadAutoErase();
            repeat.Checked = Setting.ReadAutoRepeate();
            // Clamping keeps the stored value within range, so a stored 0 shows as 1 and 5000
            // shows as 3600.
            interval.Value = Math.Max(interval.Minimum, Math.Min(interval.Maximum, Setting.ReadAutoRepeateValue()));
            // A tab is shown as the two characters backslash and t, which Save turns back into a
            // tab.
            separator.Text = Setting.ReadListSeparator() == '\t' ? "\\t" : Setting.ReadListSeparator().ToString();
        }

        private void Save(object sender, EventArgs e)
        {
            // Only the text "\t" or exactly one character is accepted. Anything else, including
            // empty text, becomes '\0', which then serves as the refusal marker, so NUL itself can
            // never be chosen as the separator.
            char listSeparator = separator.Text == "\\t" ? '\t' : separator.Text.Length == 1 ? separator.Text[0] : '\0';
            if (listSeparator == '\0')
            {
                MessageBox.Show(this, "The list separator is one character, or \\t for a tab.", "Settings");
                return;
            }
            // Nothing is written until the separator passes its check, so a refused entry leaves
            // every stored setting unchanged.
            Setting.WriteAutoErase(autoErase.Checked);
            Setting.WriteAutoRepeate(repeat.Checked, (int)interval.Value);
            Setting.WriteListSeparator(listSeparator);
            // The owner gets the new separator only after Setting has stored it, and
            // InvokeListSeparator runs on it afterwards.
            owner.ListSeparator = listSeparator;
            owner.InvokeListSeparator();
            DialogResult = DialogResult.OK;
        }
    }
}
