/*
 * Builds a modal four-button question at run time and reports the answer as a CustomDialogResult.
 * DialogResultExtension maps a standard DialogResult onto the same enum, turning anything but Yes
 * or No into Cancel.
 */
using System.Windows.Forms;

namespace SpectraPen.Form
{
    /// <summary>
    /// A question with Yes, No, Cancel and No to all.
    /// </summary>
    public static class CloseAllMessageBox
    {
        public static CustomDialogResult Show(IWin32Window owner, string caption, string text)
        {
            using (var form = new System.Windows.Forms.Form { Text = caption, ClientSize = new System.Drawing.Size(360, 100), StartPosition = FormStartPosition.CenterParent })
            {
                // Only the button handlers change this, so closing the window by its title bar
                // leaves Cancel.
                var result = CustomDialogResult.Cancel;
                form.Controls.Add(new Label { Text = text, Top = 10, Left = 10, Width = 340, Height = 40 });
                int left = 10;
                foreach (var answer in new[] { CustomDialogResult.Yes, CustomDialogResult.No, CustomDialogResult.Cancel, CustomDialogResult.NoToAll })
                {
                    // Only NoToAll needs its own caption; the other buttons show their enum names.
                    var button = new Button { Text = answer == CustomDialogResult.NoToAll ? "No to all" : answer.ToString(), Top = 60, Left = left, Width = 80 };
                    // Each handler captures its own answer, since foreach gives a fresh variable
                    // on every pass. Setting the form's DialogResult is what ends ShowDialog.
                    button.Click += (s, e) =>
                    {
                        result = answer;
                        form.DialogResult = DialogResult.OK;
                    };
                    form.Controls.Add(button);
                    // The step is the 80 px button width plus a 7 px gap, which places the buttons
                    // at 10, 97, 184 and 271.
                    left += 87;
                }
                form.ShowDialog(owner);
                return result;
            }
        }
    }

    public static class DialogResultExtension
    {
        public static CustomDialogResult GetCloseAllResult(this DialogResult result)
        {
            switch (result)
            {
                case DialogResult.Yes:
                    return CustomDialogResult.Yes;
                case DialogResult.No:
                    return CustomDialogResult.No;
                default:
                    return CustomDialogResult.Cancel;
            }
        }
    }
}
