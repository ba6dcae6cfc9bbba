using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DeviceLib;
using SpectraPen;
using SpectraPen.Form;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main window on the emulated device, as started with --fake-device; each test has a
    /// device of its own.
    /// </summary>
    public class MainFormTests
    {
        private Ui ui;
        private MainForm form;

        /// <summary>
        /// Opens the main window, runs the test on it and closes it, declining to save.
        /// </summary>
        private void WithForm(Action test)
        {
            Ui.OnThread(() =>
            {
                typeof(MainForm).Assembly.GetType("SpectraPen.Program").GetField("FakeDevice", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
                typeof(Device).GetField("FDevice", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                Setting.WriteAutoErase(false);
                Ui.ForgetThreadName();
                using (ui = new Ui())
                using (form = new MainForm())
                {
                    form.Show();
                    Application.DoEvents();
                    try
                    {
                        test();
                    }
                    finally
                    {
                        ui.Answer = (f, text) => Press(f, "No to all") ?? DialogResult.No;
                        Ui.Pump(() => Field<MenuStrip>("MainMenu").Enabled);
                        form.Close();
                    }
                }
            });
        }

        private T Field<T>(string name) => (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private void Call(string method, params object[] args) =>
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args.Length == 0 ? new object[] { form, EventArgs.Empty } : args);

        private string Status(string label) => Field<ToolStripStatusLabel>(label).Text;

        private TabControl Tabs => Field<TabControl>("TabView");

        private Device Device => Device.Get(null);

        /// <summary>
        /// Clicks the button of a dialog that has this text; null when there is none.
        /// </summary>
        private static DialogResult? Press(System.Windows.Forms.Form dialog, string text)
        {
            var button = Ui.All(dialog).OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button == null)
                return null;
            button.PerformClick();
            return DialogResult.None;
        }

        private bool Idle() => Field<MenuStrip>("MainMenu").Enabled && !Device.Busy;

        private void Connect(string port)
        {
            ui.Answer = (f, text) =>
            {
                if (f is SelectForm)
                {
                    var list = Ui.Find<ListBox>(f);
                    list.SelectedIndex = list.Items.Cast<string>().ToList().FindIndex(n => n.StartsWith(port));
                }
                return DialogResult.OK;
            };
            Field<ToolStripMenuItem>("connectToolStripMenuItem").PerformClick();
            Assert.True(Ui.Pump(() => Status("StripVersion") == "1.4.0.0" && Idle()), "not connected");
        }

        private TabPage Download()
        {
            Connect("COM1");
            Field<Button>("buttonDownload").PerformClick();
            Assert.True(Ui.Pump(() => Tabs.TabPages.Count == 1 && Idle()), "no data tab: " + string.Join(" | ", ui.Dialogs));
            return Tabs.TabPages[0];
        }

        [Fact]
        public void MainWindowOpens()
        {
            WithForm(() =>
            {
                Assert.True(form.Visible);
                Assert.StartsWith("SpectraPen", form.Text);
                Assert.Equal("Device: Not Connected", Status("StripDevice"));
                Assert.Equal(new[] { "File", "Device", "Setup", "Help" }, Field<MenuStrip>("MainMenu").Items.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Empty(ui.Dialogs);
            });
        }

        [Fact]
        public void ConnectListsThePortsAndShowsTheDevice()
        {
            WithForm(() =>
            {
                Connect("COM1");
                Assert.Equal(new[] { "Select device" }, ui.Dialogs);
                Assert.Equal("Device: SpectraPen", Status("StripDevice"));
                Assert.Equal($"{Device.MemoryLast} of 65536 bytes used", Status("StripMemory"));
                Assert.True(Field<Button>("buttonDownload").Enabled);
            });
        }

        [Fact]
        public void ConnectToTheBootPortShowsBootMode()
        {
            WithForm(() =>
            {
                Connect("COM3");
                Assert.Equal("Device: SpectraPen -Boot", Status("StripDevice"));
                Assert.True(Device.BootMode);
                Assert.Equal("0 of 0 bytes used", Status("StripMemory"));
                Assert.False(Field<Button>("buttonDownload").Enabled);
            });
        }

        [Fact]
        public void DownloadOpensTheDataInAMeasureDataTab()
        {
            WithForm(() =>
            {
                var page = Download();
                Assert.Equal("Measure Data", page.Text);
                var view = Assert.IsType<SpectrumView>(page.Tag);
                Assert.Equal(8, view.Data.SpecList.Count);
                var kinds = Ui.All(view).OfType<TabControl>().First().TabPages.Cast<TabPage>().Select(p => p.Text);
                Assert.Equal(new[] { "Scope", "Transmittance", "Absorbance" }, kinds);
                var scope = Ui.All(view).OfType<SpectraPen.CustomControls.SpectrumChart>().First();
                Assert.Equal(7, scope.Series.Count);
                var grid = Ui.All(view).OfType<DataGridView>().First();
                Assert.Equal(7, grid.Rows.Count);
                Assert.Contains("S550", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                Assert.NotEqual("", grid.Rows[0].Cells["S550"].Value.ToString());
                Assert.True(Device.MemoryLast > 0);
            });
        }

        [Fact]
        public void DownloadWithAutoEraseEmptiesTheMemory()
        {
            WithForm(() =>
            {
                Setting.WriteAutoErase(true);
                Download();
                Assert.True(Ui.Pump(() => Device.MemoryLast == 0 && Idle() && Status("StripMemory") == "0 of 65536 bytes used"));
                Assert.False(Field<Button>("buttonDownload").Enabled);
            });
        }

        [Fact]
        public void MemoryEraseAsksFirst()
        {
            WithForm(() =>
            {
                Connect("COM1");
                int used = Device.MemoryLast;
                ui.Answer = (f, text) => DialogResult.No;
                Field<ToolStripMenuItem>("deviceMemoryEraseMenu").PerformClick();
                Assert.Equal(used, Command.ML(Field<IO>("FIO")) == 0 ? 0 : Device.MemoryLast);
                ui.Answer = (f, text) => DialogResult.Yes;
                Field<ToolStripMenuItem>("deviceMemoryEraseMenu").PerformClick();
                Assert.True(Ui.Pump(() => Status("StripMemory") == "0 of 65536 bytes used" && Idle()));
                Assert.False(Field<Button>("buttonDownload").Enabled);
                Assert.False(Field<ToolStripMenuItem>("deviceMemoryEraseMenu").Enabled);
            });
        }

        [Fact]
        public void FirmwareUploadReturnsToNormalMode()
        {
            WithForm(() =>
            {
                Connect("COM1");
                var file = Path.GetTempFileName() + ".bxn";
                File.WriteAllBytes(file, new byte[700]);
                ui.Answer = (f, text) =>
                {
                    Field<OpenFileDialog>("OpenFirmware").FileName = file;
                    return DialogResult.OK;
                };
                Field<ToolStripMenuItem>("updateFirmwareMenu").PerformClick();
                Assert.True(Ui.Pump(() => Idle() && Status("StripDevice") == "Device: SpectraPen" && !Device.BootMode && Device.MemorySize == 65536));
                Assert.Equal("1.4.0.0", Status("StripVersion"));
            });
        }
    }
}
