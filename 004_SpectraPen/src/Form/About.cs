/*
 * A fixed-size dialog showing the product name and version, read from Application at run time,
 * centred above a bottom-docked OK button that also answers Enter.
 */
using System.Windows.Forms;

namespace SpectraPen.Form
{
    public class About : System.Windows.Forms.Form
    {
        public About()
        {
            Text = "About SpectraPen";
            ClientSize = new System.Drawing.Size(300, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            var label = new Label
            {
                Text = Application.ProductName + "\nVersion " + Application.ProductVersion,
                Dock = DockStyle.Fill,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
