/*
 * Lets the user pick the export format, whether CSV goes to one file or to a folder of files, and
 * a target path. Browse opens a folder or save dialog to suit the current choice, and the caller
 * reads FilePath and ExportFileSettings after the dialog closes.
 */
using System;
using System.Windows.Forms;
using SpectraPen.Unit.Data.ExportClasses;

namespace SpectraPen.Form
{
    /// <summary>
    /// CSV or Excel, one file or a file per item (into a folder), and where to write.
    /// </summary>
    public class ExportFileSettingsForm : System.Windows.Forms.Form
    {
        private readonly RadioButton csv = new RadioButton { Text = "CSV", Checked = true, Top = 10, Left = 10 };
        private readonly RadioButton excel = new RadioButton { Text = "Excel", Top = 35, Left = 10 };
        private readonly CheckBox multiFile = new CheckBox { Text = "One CSV file per item", Top = 60, Left = 10, Width = 200 };
        private readonly TextBox path = new TextBox { Top = 90, Left = 10, Width = 250 };

        public ExportFileSettingsForm()
        {
            Text = "Export file";
            ClientSize = new System.Drawing.Size(340, 160);
            var browse = new Button { Text = "...", Top = 88, Left = 265, Width = 60 };
            browse.Click += Browse;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Top = 125, Left = 10 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Top = 125, Left = 100 };
            // Only Excel's event is hooked. The two radio buttons share a container, so switching
            // between them changes both and this handler runs on every switch, disabling the
            // per-item box while Excel is chosen.
            excel.CheckedChanged += (s, e) => multiFile.Enabled = csv.Checked;
            Controls.AddRange(new Control[] { csv, excel, multiFile, path, browse, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Browse(object sender, EventArgs e)
        {
            // A file per item needs a target folder rather than a file name, so a folder browser
            // is shown.
            if (FileType == ExportFileType.MultiFile)
            {
                using (var dialog = new FolderBrowserDialog())
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        path.Text = dialog.SelectedPath;
                return;
            }
            // The filter follows the chosen format, so Excel offers .xlsx and CSV offers .csv.
            using (var dialog = new SaveFileDialog { Filter = excel.Checked ? "Excel|*.xlsx" : "CSV|*.csv" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    path.Text = dialog.FileName;
        }

        /// <summary>
        /// A checked multiFile box counts only with CSV; with Excel it still shows as checked while
        /// disabled but yields SingleFile.
        /// </summary>
        private ExportFileType FileType => csv.Checked && multiFile.Checked ? ExportFileType.MultiFile : ExportFileType.SingleFile;

        /// <summary>
        /// The path is returned exactly as typed or browsed. If the format was switched after
        /// browsing, it can still be a path picked for the other format.
        /// </summary>
        public string FilePath => path.Text;

        public ExportFileSettings ExportFileSettings => new ExportFileSettings(excel.Checked ? ExportFile.Excel : ExportFile.CSV, FileType);
    }
}
