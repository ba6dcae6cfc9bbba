/*
 * OK carries no DialogResult; its Click runs Register. A key that Registration.testValidCode
 * refuses brings up a message and leaves the dialog open, while an accepted key is saved and the
 * dialog closes with OK.
 */
using System;
using System.Windows.Forms;

namespace SpectraPen.Form
{
    /// <summary>
    /// Takes a registration key; a key that Registration does not accept is refused and nothing is
    /// stored.
    /// </summary>
    public class RegistrationForm : System.Windows.Forms.Form
    {
        private readonly TextBox key = new TextBox { Top = 35, Left = 10, Width = 280 };

        public RegistrationForm()
        {
            Text = "Registration";
            ClientSize = new System.Drawing.Size(300, 105);
            var label = new Label { Text = "Registration key", Top = 10, Left = 10, Width = 200 };
            // Because OK has no DialogResult, the form stays open when a key is refused. Enter
            // also runs Register through AcceptButton.
            var ok = new Button { Text = "OK", Top = 70, Left = 10 };
            ok.Click += Register;
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Top = 70, Left = 100 };
            Controls.AddRange(new Control[] { label, key, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Register(object sender, EventArgs e)
        {
            if (!Registration.testValidCode(key.Text.Trim()))
            {
                MessageBox.Show(this, "The registration key is not valid.", "Registration");
                return;
            }
            // The same trimmed text that passed the test is stored, so surrounding spaces are
            // never saved.
            Registration.saveCode(key.Text.Trim());
            DialogResult = DialogResult.OK;
        }
    }
}
