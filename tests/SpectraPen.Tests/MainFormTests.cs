using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SpectraPen.Form;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main window on the emulated device, as started with --fake-device.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        private readonly Ui ui = new Ui();
        private readonly MainForm form;

        public MainFormTests()
        {
            typeof(MainForm).Assembly.GetType("SpectraPen.Program").GetField("FakeDevice", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            form = new MainForm();
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            ui.Answer = (f, text) => DialogResult.No;
            form.Close();
            form.Dispose();
            ui.Dispose();
        }

        private T Field<T>(string name) => (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        [Fact]
        public void MainWindowOpens()
        {
            Assert.True(form.Visible);
            Assert.StartsWith("SpectraPen", form.Text);
            Assert.Equal("Device: Not Connected", Ui.All(form).OfType<StatusStrip>().First().Items[0].Text);
            Assert.Equal(new[] { "File", "Device", "Setup", "Help" }, Field<MenuStrip>("MainMenu").Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")));
            Assert.Empty(ui.Dialogs);
        }
    }
}
