/*
 * Collects a user name, company and password in three labelled text boxes. OK and Cancel close the
 * dialog through their DialogResult values, and the three read-only properties read the boxes
 * afterwards.
 */
using System.Windows.Forms;

namespace SpectraPen.Form
{
    /// <summary>
    /// Asks for the upload account; all three are null unless the dialog ended with OK.
    /// </summary>
    public class Authentication : System.Windows.Forms.Form
    {
        private readonly TextBox user = new TextBox { Name = "user", Top = 10, Left = 100, Width = 180 };
        private readonly TextBox company = new TextBox { Name = "company", Top = 40, Left = 100, Width = 180 };
        /// <summary>
        /// UseSystemPasswordChar masks the typed password with the system's mask character.
        /// </summary>
        private readonly TextBox password = new TextBox { Name = "password", Top = 70, Left = 100, Width = 180, UseSystemPasswordChar = true };

        public Authentication()
        {
            Text = "Authentication";
            ClientSize = new System.Drawing.Size(300, 140);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Top = 105, Left = 10 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Top = 105, Left = 100 };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "User name", Top = 13, Left = 10 }, user,
                new Label { Text = "Company", Top = 43, Left = 10 }, company,
                new Label { Text = "Password", Top = 73, Left = 10 }, password, ok, cancel,
            });
            // Enter presses OK and Escape presses Cancel, so closing by keyboard also sets the
            // DialogResult that the properties check.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// This is checked on every read, so reading before ShowDialog returns gives null just as
        /// Cancel does.
        /// </summary>
        public string UserName => DialogResult == DialogResult.OK ? user.Text : null;

        public string Company => DialogResult == DialogResult.OK ? company.Text : null;

        public string Password => DialogResult == DialogResult.OK ? password.Text : null;
    }
}
