/*
 * The caller fills the list through Names before showing the dialog and reads Index afterwards.
 * Double-clicking an entry closes the dialog as OK does.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace SpectraPen.Form
{
    /// <summary>
    /// Lists the devices found; Index is the chosen one, or -1 when the dialog was cancelled.
    /// </summary>
    public class SelectForm : System.Windows.Forms.Form
    {
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill };

        public SelectForm()
        {
            Text = "Select device";
            ClientSize = new System.Drawing.Size(300, 200);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            list.DoubleClick += (s, e) => DialogResult = DialogResult.OK;
            Controls.Add(list);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public List<string> Names
        {
            set
            {
                list.Items.Clear();
                list.Items.AddRange(value.ToArray());
                // The first device is preselected, so OK without a click still chooses one; an
                // empty list gives -1.
                list.SelectedIndex = value.Count > 0 ? 0 : -1;
            }
        }

        /// <summary>
        /// OK with nothing selected also yields -1, because SelectedIndex is -1 then.
        /// </summary>
        public int Index => DialogResult == DialogResult.OK ? list.SelectedIndex : -1;
    }
}
