/*
 * Builds its check boxes from whatever Offer receives, tagging each with its ExportItem so that
 * ExportItems can turn the checked boxes back into items. Interpolation reports the bottom check
 * box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SpectraPen.Unit.Data.ExportClasses;

namespace SpectraPen.Form
{
    /// <summary>
    /// A check box per export item that the data offers, and the interpolation choice.
    /// </summary>
    public class ExportForm : System.Windows.Forms.Form
    {
        private readonly FlowLayoutPanel items = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
        private readonly CheckBox interpolation = new CheckBox { Text = "Interpolation (1 nm)", Dock = DockStyle.Bottom };

        public ExportForm()
        {
            Text = "Export";
            ClientSize = new System.Drawing.Size(260, 340);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(items);
            Controls.Add(interpolation);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public void Offer(IEnumerable<ExportItem> offered)
        {
            // Clearing first makes each Offer replace the earlier list instead of adding to it.
            // Every offered item starts checked.
            items.Controls.Clear();
            foreach (var item in offered)
                items.Controls.Add(new CheckBox { Text = item.ToString(), Tag = item, Checked = true, AutoSize = true });
        }

        /// <summary>
        /// This is computed afresh on each read, keeping the order the items were offered in; only
        /// CheckBox children count.
        /// </summary>
        public IReadOnlyCollection<ExportItem> ExportItems =>
            items.Controls.OfType<CheckBox>().Where(c => c.Checked).Select(c => (ExportItem)c.Tag).ToList();

        public bool Interpolation => interpolation.Checked;
    }
}
