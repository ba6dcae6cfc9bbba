/*
 * Drives the main window in fake-device mode, from the private fields and methods it reaches by
 * reflection, and checks what the user would see. WithForm resets the device singleton and the
 * auto-erase setting, shows a new window, runs one test body and closes the window on the same
 * call. Every modal dialog goes to ui.Answer, which gets the dialog form and its text, while
 * ui.Dialogs records the texts in the order shown. The helpers build on each other: Download calls
 * Connect, Save and Load call AnswerFile, and Ui.Pump waits by pumping messages until a condition
 * holds or its timeout ends. The upload tests also start a python3 server on local port 18765 and
 * kill it when they finish.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DeviceLib;
using SpectraPen;
using SpectraPen.Form;
using SpectraPen.Unit.DataV2;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main window on the emulated device, as started with --fake-device; each test has a
    /// device of its own.
    /// </summary>
    public class MainFormTests
    {
        /// <summary>
        /// Dialog answerer of the running test, created by WithForm. Each helper that assigns its
        /// Answer replaces the answer set before, so the last assignment before a click is the one
        /// that counts.
        /// </summary>
        private Ui ui;
        /// <summary>
        /// Window under test. Field, Call, Status and Tabs all read from it, so they work only
        /// inside the body passed to WithForm.
        /// </summary>
        private MainForm form;

        /// <summary>
        /// Opens the main window, runs the test on it and closes it, declining to save.
        /// </summary>
        private void WithForm(Action test)
        {
            // The window is created, shown, tested and disposed inside this one call, so the test
            // body runs on the same thread that owns the form.
            Ui.OnThread(() =>
            {
                // Sets the private static Program.FakeDevice flag. This has to happen before
                // MainForm is constructed below, so that the window starts on the emulated device.
                typeof(MainForm).Assembly.GetType("SpectraPen.Program").GetField("FakeDevice", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
                // Clears the cached device so the next Device.Get builds a fresh one. Without
                // this, memory erased or boot mode entered by an earlier test would carry over
                // into this one.
                typeof(Device).GetField("FDevice", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // Downloads leave the data on the device unless a test turns auto-erase on itself;
                // the settings test turns it back off in its finally block.
                Setting.WriteAutoErase(false);
                Ui.ForgetThreadName();
                // The inner using disposes the form before the answerer, so dialogs raised while
                // the form closes can still be answered.
                using (ui = new Ui())
                using (form = new MainForm())
                {
                    form.Show();
                    // Lets the window's load and shown handlers run before the test body acts on
                    // it.
                    Application.DoEvents();
                    try
                    {
                        test();
                    }
                    finally
                    {
                        // Runs even when the test fails. Close prompts are answered with "No to
                        // all" where that button exists, or No otherwise, so tabs with unsaved
                        // data are dropped without a file dialog.
                        ui.Answer = (f, text) => Press(f, "No to all") ?? DialogResult.No;
                        // Waits for the main menu to be enabled again, the same flag Idle uses, so
                        // that no background work is still running when the form closes.
                        Ui.Pump(() => Field<MenuStrip>("MainMenu").Enabled);
                        // The exit test has already closed and disposed the window by this point.
                        if (!form.IsDisposed)
                            form.Close();
                    }
                }
            });
        }

        /// <summary>
        /// Reads a private instance field of the window by name. A renamed field makes GetField
        /// return null and throws here, and a field of another type fails the cast.
        /// </summary>
        private T Field<T>(string name) => (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Runs a method of the main window, such as a gated menu handler behind its licence check.
        /// </summary>
        private void Call(string method, params object[] args) =>
            typeof(MainForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);

        /// <summary>
        /// Answers every file dialog with this file, and other dialogs by the given answer.
        /// </summary>
        private void AnswerFile(string file, Func<System.Windows.Forms.Form, string, DialogResult> other = null)
        {
            // File dialogs are told apart from other dialogs by their form type being nested in a
            // CommonDialog subclass.
            ui.Answer = (f, text) =>
            {
                if (typeof(CommonDialog).IsAssignableFrom(f.GetType().DeclaringType))
                {
                    // The first combo box that is not a drop-down list is the editable file name
                    // box, not the file type selector.
                    Ui.All(f).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = file;
                    // Press queues the click and returns None, so the click, not the returned
                    // result, closes the dialog. OK is returned only when neither an Open nor a
                    // Save button is found.
                    return Press(f, "Open") ?? Press(f, "Save") ?? DialogResult.OK;
                }
                // The ?. makes the result nullable, so OK is used only when no other answer was
                // given.
                return other?.Invoke(f, text) ?? DialogResult.OK;
            };
        }

        /// <summary>
        /// Loads a file through the Load menu and returns the new tab, or null when no tab was
        /// added.
        /// </summary>
        private TabPage Load(string file)
        {
            // Counts the tabs first, because the returned page is found by comparing the count
            // before and after.
            int tabs = Tabs.TabPages.Count;
            AnswerFile(file);
            Field<ToolStripMenuItem>("loadToolStripMenuItem").PerformClick();
            // Waits for the load worker to finish, then gives the new tab up to 500 more to
            // appear, so that a refused file returns null instead of hanging.
            Ui.Pump(() => !Field<BackgroundWorker>("backgroundWorkerLoad").IsBusy);
            Ui.Pump(() => Tabs.TabPages.Count > tabs, 500);
            return Tabs.TabPages.Count > tabs ? Tabs.TabPages[Tabs.TabPages.Count - 1] : null;
        }

        private void Save(TabPage page, string file)
        {
            // SaveActualPage is called directly, not through a menu, so the page to save is
            // selected first.
            Tabs.SelectedTab = page;
            AnswerFile(file);
            Call("SaveActualPage");
        }

        /// <summary>
        /// The GUID gives each call a new name. With an empty extension the path is used as a
        /// folder name, as the export and upload tests do.
        /// </summary>
        private static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);

        private string Status(string label) => Field<ToolStripStatusLabel>(label).Text;

        private TabControl Tabs => Field<TabControl>("TabView");

        /// <summary>
        /// Device.Get returns the device built after WithForm cleared the cache, so every test sees
        /// only the device it connected itself.
        /// </summary>
        private Device Device => Device.Get(null);

        /// <summary>
        /// Clicks the button of a dialog that has this text, once the answering timer has
        /// returned (the click may open a dialog of its own); null when there is none.
        /// </summary>
        private static DialogResult? Press(System.Windows.Forms.Form dialog, string text)
        {
            // Matches the button text exactly, so "No" does not match a "No to all" button.
            var button = Ui.All(dialog).OfType<Button>().FirstOrDefault(b => b.Text == text);
            if (button == null)
                return null;
            dialog.BeginInvoke((MethodInvoker)button.PerformClick);
            // None stops the ?? chains of the callers at the first button found, leaving the
            // queued click to close the dialog.
            return DialogResult.None;
        }

        /// <summary>
        /// Both conditions are needed: the menu is disabled while the window works, and Busy covers
        /// work still running on the device.
        /// </summary>
        private bool Idle() => Field<MenuStrip>("MainMenu").Enabled && !Device.Busy;

        private void Connect(string port)
        {
            ui.Answer = (f, text) =>
            {
                // Only the device selection dialog gets a choice; every other dialog shown during
                // connect is answered with OK.
                if (f is SelectForm)
                {
                    var list = Ui.Find<ListBox>(f);
                    // Picks the first list entry that starts with the port name. When none
                    // matches, FindIndex gives -1 and nothing is selected.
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
            // Expects exactly one tab, so Download works only while no other tab is open. On
            // failure the message lists the dialogs that were shown.
            Assert.True(Ui.Pump(() => Tabs.TabPages.Count == 1 && Idle()), "no data tab: " + string.Join(" | ", ui.Dialogs));
            // The first tab is returned because the check above allows only one.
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
                // The menu order is checked as well as the names.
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
                // Connecting shows the selection dialog and nothing else.
                Assert.Equal(new[] { "Select device" }, ui.Dialogs);
                Assert.Equal("Device: SpectraPen", Status("StripDevice"));
                // The memory label reports the device's last used address out of 65536 bytes.
                Assert.Equal($"{Device.MemoryLast} of 65536 bytes used", Status("StripMemory"));
                Assert.True(Field<Button>("buttonDownload").Enabled);
            });
        }

        [Fact]
        public void ConnectToTheBootPortShowsBootMode()
        {
            WithForm(() =>
            {
                // The third port puts the device in boot mode. It then reports no memory at all,
                // so there is nothing to download.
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
                // The data holds eight spectra, while the chart and the grid checked below show
                // seven each.
                Assert.Equal(8, view.Data.SpecList.Count);
                var kinds = Ui.All(view).OfType<TabControl>().First().TabPages.Cast<TabPage>().Select(p => p.Text);
                Assert.Equal(new[] { "Scope", "Transmittance", "Absorbance" }, kinds);
                var scope = Ui.All(view).OfType<SpectraPen.CustomControls.SpectrumChart>().First();
                Assert.Equal(7, scope.Series.Count);
                var grid = Ui.All(view).OfType<DataGridView>().First();
                Assert.Equal(7, grid.Rows.Count);
                Assert.Contains("S550", grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
                // The S550 column of the first row must hold a value, not an empty cell.
                Assert.NotEqual("", grid.Rows[0].Cells["S550"].Value.ToString());
                Assert.True(Device.MemoryLast > 0);
            });
        }

        [Fact]
        public void DownloadWithAutoEraseEmptiesTheMemory()
        {
            WithForm(() =>
            {
                // Turned on for this test only; the next WithForm turns it off again.
                Setting.WriteAutoErase(true);
                Download();
                // With auto-erase on, a download empties the memory, the label follows and the
                // download button is disabled because nothing is left to read.
                Assert.True(Ui.Pump(() => Device.MemoryLast == 0 && Idle() && Status("StripMemory") == "0 of 65536 bytes used"));
                Assert.False(Field<Button>("buttonDownload").Enabled);

                // Data that can't be read stays on the device.
                var hardware = typeof(FakeIO).GetField("FHwd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Field<IO>("FIO"));
                // Setting ML to 100 makes the device report 100 used bytes, the same value the
                // final check reads back from MemoryLast.
                hardware.GetType().GetField("ML", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(hardware, 100);
                Assert.True(Ui.Pump(() => Field<Button>("buttonDownload").Enabled));
                Field<Button>("buttonDownload").PerformClick();
                // A second dialog after "Select device" is the message about the data that could
                // not be read.
                Assert.True(Ui.Pump(() => ui.Dialogs.Count > 1 && Idle()), "no message");
                // The condition never holds, so this pumps for the full 500, long enough for any
                // erase queued after the message to run before the check.
                Ui.Pump(() => false, 500);
                Assert.Equal(100, Device.MemoryLast);
            });
        }

        [Fact]
        public void MemoryEraseAsksFirst()
        {
            WithForm(() =>
            {
                Connect("COM1");
                int used = Device.MemoryLast;
                // Answering No must leave the memory as it was.
                ui.Answer = (f, text) => DialogResult.No;
                Field<ToolStripMenuItem>("deviceMemoryEraseMenu").PerformClick();
                // When the device reports zero used bytes, used is compared with 0, which fails
                // unless the memory was empty before the erase prompt. Otherwise the label value
                // must still match.
                Assert.Equal(used, Command.ML(Field<IO>("FIO")) == 0 ? 0 : Device.MemoryLast);
                ui.Answer = (f, text) => DialogResult.Yes;
                Field<ToolStripMenuItem>("deviceMemoryEraseMenu").PerformClick();
                // Yes erases the memory. Afterwards the memory label, the download button and the
                // erase menu all reflect an empty device.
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
                // GetTempFileName creates an empty file of its own; appending .bxn gives a new
                // path, which is the one written.
                var file = Path.GetTempFileName() + ".bxn";
                // Seven hundred zero bytes serve as the firmware image.
                File.WriteAllBytes(file, new byte[700]);
                ui.Answer = (f, text) =>
                {
                    // Every dialog shown during the update sets the firmware dialog's file name
                    // and returns OK, so the upload reads this file.
                    Field<OpenFileDialog>("OpenFirmware").FileName = file;
                    return DialogResult.OK;
                };
                Field<ToolStripMenuItem>("updateFirmwareMenu").PerformClick();
                // After the upload the device must be back in normal mode, with the full 65536
                // bytes of memory and the same version.
                Assert.True(Ui.Pump(() => Idle() && Status("StripDevice") == "Device: SpectraPen" && !Device.BootMode && Device.MemorySize == 65536));
                Assert.Equal("1.4.0.0", Status("StripVersion"));
            });
        }
    
        [Fact]
        public void SavedDownloadOpensInATabTitledWithItsPath()
        {
            WithForm(() =>
            {
                var page = Download();
                var file = TempFile(".spec");
                Save(page, file);
                // Once saved, the tab is titled with the file path.
                Assert.Equal(file, page.Text);
                var loaded = Load(file);
                Assert.Equal(file, loaded.Text);
                var data = ((SpectrumView)loaded.Tag).Data;
                // Compares each spectrum's values in order, not only the count.
                Assert.Equal(((SpectrumView)page.Tag).Data.SpecList.Select(s => s.ToArray()), data.SpecList.Select(s => s.ToArray()));
                // Loading a saved file opens a second tab; it does not replace the one already
                // showing the same data.
                Assert.Equal(2, Tabs.TabPages.Count);
            });
        }

        [Fact]
        public void FileWithoutSpectraIsRefused()
        {
            WithForm(() =>
            {
                var file = TempFile(".spec");
                File.WriteAllText(file, "no spectra here");
                // No tab is added for a file with no spectra in it.
                Assert.Null(Load(file));
                Assert.Contains(ui.Dialogs, d => d.Contains("is not a file with data for SpectraPen"));
            });
        }

        [Fact]
        public void CloseAsksOnlyForUnsavedData()
        {
            WithForm(() =>
            {
                var page = Download();
                // Cancel on the save prompt leaves the downloaded tab open.
                ui.Answer = (f, text) => DialogResult.Cancel;
                Field<ToolStripMenuItem>("menuClose").PerformClick();
                Assert.Equal(new[] { "Select device", "Do you want to save downloaded data?" }, ui.Dialogs);
                Assert.Single(Tabs.TabPages);
                // Yes, then no file chosen: the page stays.
                ui.Answer = (f, text) => text.StartsWith("Do you want") ? DialogResult.Yes : DialogResult.Cancel;
                Field<ToolStripMenuItem>("menuClose").PerformClick();
                Assert.Single(Tabs.TabPages);

                var file = TempFile(".spec");
                Save(page, file);
                var loaded = Load(file);
                // After saving and loading there is no unsaved data, so closing a tab must show no
                // dialog at all.
                ui.Dialogs.Clear();
                Field<ToolStripMenuItem>("menuClose").PerformClick();
                Assert.Empty(ui.Dialogs);
                Assert.Single(Tabs.TabPages);

                // A fresh download adds unsaved data next to the saved tab that is left.
                Field<Button>("buttonDownload").PerformClick();
                Assert.True(Ui.Pump(() => Tabs.TabPages.Count == 2 && Idle()));
                // "No to all" discards every unsaved tab in one answer, so Close All empties the
                // view and Close is disabled with no tab left.
                ui.Answer = (f, text) => Press(f, "No to all") ?? DialogResult.OK;
                Field<ToolStripMenuItem>("menuCloseAll").PerformClick();
                Assert.Empty(Tabs.TabPages);
                Assert.False(Field<ToolStripMenuItem>("menuClose").Enabled);
            });
        }

        [Fact]
        public void ExitSavesUnsavedDataWhenAsked()
        {
            WithForm(() =>
            {
                Download();
                var file = TempFile(".spec");
                // Yes to the save question on exit, then this path in the file dialog.
                AnswerFile(file, (f, text) => Press(f, "Yes") ?? DialogResult.OK);
                Field<ToolStripMenuItem>("exitToolStripMenuItem").PerformClick();
                // After exit the window is either disposed or hidden.
                Assert.True(form.IsDisposed || !form.Visible);
                // The file written on exit reads back with all eight downloaded spectra.
                Assert.Equal(8, RawDataV2.Load(file).SpecList.Count);
            });
        }

        [Fact]
        public void ExportWritesCsvAndExcel()
        {
            WithForm(() =>
            {
                Download();
                string[] offered = null;
                var file = TempFile(".csv");
                // Builds an answer for the export dialogs. On the item dialog it records the
                // offered items (the checkboxes with a Tag) and sets the one untagged checkbox to
                // multi. On the file dialog it picks the format, sets the first checkbox to multi
                // and enters the path.
                Func<bool, bool, string, Func<System.Windows.Forms.Form, string, DialogResult>> export = (excel, multi, path) => (f, text) =>
                {
                    if (f is ExportForm)
                    {
                        offered = Ui.All(f).OfType<CheckBox>().Where(c => c.Tag != null).Select(c => c.Text).ToArray();
                        Ui.All(f).OfType<CheckBox>().First(c => c.Tag == null).Checked = multi;
                    }
                    if (f is ExportFileSettingsForm)
                    {
                        Ui.All(f).OfType<RadioButton>().First(r => r.Text == (excel ? "Excel" : "CSV")).Checked = true;
                        Ui.All(f).OfType<CheckBox>().First().Checked = multi;
                        Ui.Find<TextBox>(f).Text = path;
                    }
                    return DialogResult.OK;
                };
                ui.Answer = export(false, false, file);
                Call("menuExport_Click", form, EventArgs.Empty);
                // Reading may fail while the writer still holds the file; that counts as not
                // finished yet. The last section marks the export as done.
                Assert.True(Ui.Pump(() =>
                {
                    try { return File.ReadAllText(file).Contains("End of Absorbance"); }
                    catch (IOException) { return false; }
                }));
                // Seven items are offered, in this order.
                Assert.Equal(new[] { "RawData", "Scope", "ScopeComputed", "Transmittance", "TransmittanceComputed", "Absorbance", "AbsorbanceComputed" }, offered);
                var csv = File.ReadAllText(file);
                Assert.Contains("End of Scope", csv);
                Assert.Contains("S550", csv);

                var folder = Directory.CreateDirectory(TempFile("")).FullName;
                // With multi set, the export goes to a folder.
                ui.Answer = export(false, true, folder);
                Call("menuExport_Click", form, EventArgs.Empty);
                // One file per offered item.
                Assert.True(Ui.Pump(() => Directory.GetFiles(folder).Length == 7));
                Assert.True(File.Exists(Path.Combine(folder, "ComputedTransmittance.CSV")));
                // The per-item scope file has a row at 325, while the single-file export keeps a
                // row at 324.1.
                var interpolated = File.ReadAllLines(Path.Combine(folder, "Scope.CSV"));
                Assert.Contains(interpolated, l => l.StartsWith("325\t"));
                Assert.Contains(csv.Split('\n'), l => l.StartsWith("324.1\t"));

                var workbook = TempFile(".xlsx");
                ui.Answer = export(true, false, workbook);
                Call("menuExport_Click", form, EventArgs.Empty);
                // A non-empty file may still be in the middle of being written, so the pump below
                // waits a further 500 before the workbook is opened.
                Assert.True(Ui.Pump(() => File.Exists(workbook) && new FileInfo(workbook).Length > 0));
                Ui.Pump(() => false, 500);
                using (var excel = new OfficeOpenXml.ExcelPackage(new FileInfo(workbook)))
                {
                    // One worksheet per offered item.
                    Assert.Equal(7, excel.Workbook.Worksheets.Count);
                    // Each line of the item's text is a row of its own, and the Time row is a date.
                    var sheet = excel.Workbook.Worksheets["ComputedScope"];
                    Assert.Equal("Time", sheet.Cells["A2"].Value);
                    Assert.Equal("dd/mm/yyyy hh:mm:ss", sheet.Row(2).Style.Numberformat.Format);
                    // Finds the row whose first column holds S550; Range(2, 7) then checks columns
                    // two to eight of that row.
                    int s550 = Enumerable.Range(1, sheet.Dimension.End.Row).First(row => "S550".Equals(sheet.Cells[row, 1].Value));
                    Assert.All(Enumerable.Range(2, 7), column => Assert.IsType<double>(sheet.Cells[s550, column].Value));
                }
            });
        }

        [Fact]
        public void ExportJsonWritesTheSelectedData()
        {
            WithForm(() =>
            {
                Download();
                var file = TempFile(".json");
                AnswerFile(file);
                // The file dialog is answered before the handler runs, so the JSON is written by
                // the time the call returns.
                Call("MenuItemExportJSON_Click", form, EventArgs.Empty);
                var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file));
                // The JSON holds six spectrum entries, against the eight spectra downloaded.
                Assert.Equal(6, json["spectrum"].Count());
            });
        }

        [Fact]
        public void GpsLogAtTheDriveRootIsAttached()
        {
            WithForm(() =>
            {
                // The menu is enabled by hand so that the handler can be called before any
                // download.
                Field<ToolStripMenuItem>("attachGPSmenu").Enabled = true;
                // Without a log at the drive root, the handler reports that no file was found.
                Call("attachGPSFileToolStripMenuItem_Click", form, EventArgs.Empty);
                Assert.Equal(new[] { "Gps file not found" }, ui.Dialogs);

                var page = Download();
                // A rooted path without a drive puts the log at the root of the current drive.
                var log = "/spectrapen-test.evr";
                try
                {
                    File.WriteAllBytes(log, EverMoreLog(DateTime.UtcNow));
                    ui.Dialogs.Clear();
                    Field<ToolStripMenuItem>("attachGPSmenu").PerformClick();
                    // The single fix in the log is attached to all eight records.
                    Assert.Equal(new[] { "Attached 8 from 8 records" }, ui.Dialogs);
                }
                finally
                {
                    // Deleted even when the attach fails, so no log is left at the drive root.
                    File.Delete(log);
                }
                var view = (SpectrumView)page.Tag;
                Assert.Equal("48° 9.0000' N  17° 6.5000' E", view.Data.SpecList[0].GetGPS().ToString());
                // Attaching marks the data as modified, so closing it will ask to save.
                Assert.True(view.Data.Modified);
                var grid = Ui.All(view).OfType<DataGridView>().First();
                // The grid shows the same position text in its Gps column.
                Assert.Equal("48° 9.0000' N  17° 6.5000' E", grid.Rows[0].Cells["Gps"].Value);

                // Longitudes past 127° east, and western and southern values in degrees.
                Assert.Equal("130° 6.5000' E", EverMore11.ToLongitude(0x82063200).ToString());
                // Both log converters must give the same longitude from the same raw value.
                Assert.Equal("130° 6.5000' E", EverMore.ToLongitude(0x82063200).ToString());
                // Negative degrees keep their minus sign along with S and W.
                Assert.Equal("-12° 30.0000' S  -47° 15.0000' W", new GpsData(-12.5, -47.25, view.Data).ToString());
            });
        }

        /// <summary>
        /// An EverMore V1.01 log with one fix at the given UTC time.
        /// </summary>
        private static byte[] EverMoreLog(DateTime utc)
        {
            // ToArray returns every byte written, whatever the stream's position.
            var log = new MemoryStream();
            var writer = new BinaryWriter(log);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("EverMoreV1.01\0\0\0"));
            // Packs the time into one little-endian word: years since 2000 from bit 26, month from
            // bit 22, day from bit 17, hour from bit 12, minute from bit 6 and seconds in the low
            // six bits. For example, minute 30 adds 30 << 6 = 1920.
            writer.Write((uint)((utc.Year - 2000) << 26 | utc.Month << 22 | utc.Day << 17 | utc.Hour << 12 | utc.Minute << 6 | utc.Second));
            // Raw bytes are written as they are, so their order is the one listed, not the
            // writer's little-endian order.
            writer.Write(new byte[] { 17, 6, 50, 0 }); // 17° 6.5000' E, big-endian
            writer.Write(new byte[] { 48, 9, 0, 0 });  // 48° 9.0000' N
            writer.Write(0);
            writer.Write(0xFFFFFFFF);
            return log.ToArray();
        }

        [Fact]
        public void SettingsAreStoredAndUsedByTheNextExport()
        {
            WithForm(() =>
            {
                // Kept so the finally block can restore the user's separator.
                var separator = Setting.ReadListSeparator();
                try
                {
                    ui.Answer = (f, text) =>
                    {
                        // Only the settings dialog is filled in; any other dialog is accepted as
                        // it is.
                        if (!(f is SettingsFrom))
                            return DialogResult.OK;
                        Ui.All(f).OfType<CheckBox>().First(c => c.Text.StartsWith("Erase")).Checked = true;
                        Ui.Find<TextBox>(f, "separator").Text = ";";
                        // Press queues the OK click and returns None, so the values set above are
                        // applied by the dialog's own button.
                        return Press(f, "OK") ?? DialogResult.None;
                    };
                    Field<ToolStripMenuItem>("settingsToolStripMenuItem").PerformClick();
                    // Both values are stored by the dialog.
                    Assert.True(Setting.ReadAutoErase());
                    Assert.Equal(';', Setting.ReadListSeparator());
                    // The window applies the new separator at once, without a restart.
                    Assert.Equal(';', form.ListSeparator);
                }
                finally
                {
                    // Restored even on failure, so later tests and exports use the old separator
                    // and auto-erase stays off.
                    Setting.WriteListSeparator(separator);
                    Setting.WriteAutoErase(false);
                }
            });
        }

        [Fact]
        public void WrongRegistrationKeyIsRefused()
        {
            WithForm(() =>
            {
                // Only the first registration dialog gets the key; if the form is shown again
                // after the refusal, it is cancelled.
                bool tried = false;
                ui.Answer = (f, text) =>
                {
                    if (!(f is RegistrationForm))
                        return DialogResult.OK;
                    if (tried)
                        return DialogResult.Cancel;
                    tried = true;
                    Ui.Find<TextBox>(f).Text = "AAAA-BBBB-CCCC";
                    return Press(f, "OK") ?? DialogResult.None;
                };
                Field<ToolStripMenuItem>("registrationToolStripMenuItem").PerformClick();
                // The key is refused with a message. The stored code does not change, the title
                // says not registered, and saving and export stay disabled.
                Assert.Contains("The registration key is not valid.", ui.Dialogs);
                Assert.Equal("No registred.", Registration.getCode());
                Assert.Equal("SpectraPen (Not registered)", form.Text);
                Assert.False(Field<ToolStripMenuItem>("menuSave").Enabled);
                Assert.False(Field<ToolStripMenuItem>("menuExport").Enabled);

                ui.Dialogs.Clear();
                // The About menu works without registration and shows one dialog.
                Field<ToolStripMenuItem>("aboutToolStripMenuItem").PerformClick();
                Assert.Equal(new[] { "About SpectraPen" }, ui.Dialogs);
            });
        }

        /// <summary>
        /// Builds the online control tab as the checked menu item does, from this XML (the device
        /// stand-in reads online.xml beside the running program, which here is the test host).
        /// </summary>
        private TabPage OpenOnlineControl(string xml)
        {
            // The private XML field is set first, so the tab is built from the given XML.
            typeof(MainForm).GetField("onlineViewXml", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, xml);
            var item = Field<ToolStripMenuItem>("onlineControlToolStripMenuItem");
            // The item is checked before its handler is called; the online test later unchecks it
            // and calls the same handler to close the tab.
            item.Checked = true;
            Call("onlineControlToolStripMenuItem_Click", item, EventArgs.Empty);
            // The tab is found by its key, "Online Control".
            Assert.True(Ui.Pump(() => Tabs.TabPages.ContainsKey("Online Control")), "no online control tab");
            return Tabs.TabPages["Online Control"];
        }

        [Fact]
        public void OnlineControlTabTalksToTheDevice()
        {
            WithForm(() =>
            {
                Connect("COM1");
                // Replaces the command just before the photon graph page with XX, a command that
                // gets no reply, so that button produces an error.
                var page = OpenOnlineControl(File.ReadAllText("online.xml").Replace("<command>RC2</command></control>\n    <graf x=\"130\" y=\"1\" width=\"760\" height=\"420\"><page caption=\"Photon", "<command>XX</command></control>\n    <graf x=\"130\" y=\"1\" width=\"760\" height=\"420\"><page caption=\"Photon"));
                // Opening the online tab resizes the window to 1030 by 610.
                Assert.Equal(new System.Drawing.Size(1030, 610), form.Size);

                ui.Dialogs.Clear();
                Ui.Click(Ui.All(page).OfType<Button>().First(b => b.Name == "Photon flux density"));
                Assert.True(Ui.Pump(() => ui.Dialogs.Count > 0));
                // The failed command is reported in the first dialog.
                Assert.Contains("Command XX: no reply", ui.Dialogs[0]);

                Ui.Click(Ui.All(page).OfType<Button>().First(b => b.Name == "Irradiance"));
                var chart = Ui.Find<OnlineControl.Controls.UserControls.MeasureUC>(page, "Irradiance");
                // A later button on the same tab still produces one chart series after the failed
                // read.
                Assert.True(Ui.Pump(() => chart.Chart.Series.Count == 1), "no scope after the failed read");

                form.ListSeparator = ';';
                // Pushes the new separator to the open online controls, so the export below uses
                // it.
                form.InvokeListSeparator();
                var file = TempFile(".csv");
                AnswerFile(file);
                Ui.Click(Ui.All(chart).OfType<Button>().First(b => b.Text == "Export"));
                // The chart export writes the chart name followed by the separator that was just
                // set.
                Assert.StartsWith("Irradiance;", File.ReadAllText(file));

                Ui.All(page).OfType<Button>().First(b => b.Name == "Irradiance").Focus();
                var item = Field<ToolStripMenuItem>("onlineControlToolStripMenuItem");
                // Unchecking the item and calling its handler removes the tab.
                item.Checked = false;
                Call("onlineControlToolStripMenuItem_Click", item, EventArgs.Empty);
                Assert.False(Tabs.TabPages.ContainsKey("Online Control"));
            });
        }

        [Fact]
        public void OnlineCommandsListsTheCommandsOfTheDevice()
        {
            WithForm(() =>
            {
                // The commands dialog reads its list from the same XML field.
                typeof(MainForm).GetField("onlineViewXml", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, File.ReadAllText("online.xml"));
                string[] commands = null;
                ui.Answer = (f, text) =>
                {
                    // The second grid column holds the command names.
                    commands = Ui.Find<DataGridView>(f).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).ToArray();
                    return DialogResult.OK;
                };
                Call("onlineCommandsToolStripMenuItem_Click", form, EventArgs.Empty);
                Assert.Equal(new[] { "Command Description" }, ui.Dialogs);
                Assert.Contains("RC1", commands);
                Assert.Contains("RITS", commands);
            });
        }

        /// <summary>
        /// Starts the upload stand-in at the address of the tests' App.config, with one account
        /// (acme, john, secret) and a storage folder of its own.
        /// </summary>
        private static System.Diagnostics.Process UploadServer(out string store)
        {
            // A fresh folder for each server, so stored uploads can be counted from zero.
            var folder = Directory.CreateDirectory(TempFile("")).FullName;
            store = Directory.CreateDirectory(Path.Combine(folder, "store")).FullName;
            var accounts = Path.Combine(folder, "accounts.json");
            // Two accounts share the same company and user but have different passwords; the
            // second contains & and +.
            File.WriteAllText(accounts, "[{\"company\": \"acme\", \"user\": \"john\", \"password\": \"secret\"}, {\"company\": \"acme\", \"user\": \"john\", \"password\": \"s&p+1\"}]");
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder to the folder holding the solution file, where
            // the server script is found.
            while (!File.Exists(Path.Combine(root, "SpectraPen.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // Passes the port, the accounts file and the storage folder to the server script.
            var server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("python3",
                $"\"{Path.Combine(root, "stubs", "upload", "upload_server.py")}\" 18765 \"{accounts}\" \"{store}\"") { UseShellExecute = false });
            // Waits up to 10000 for the port to accept a connection, since the process starts
            // before it listens.
            Assert.True(Ui.Pump(() =>
            {
                try { using (new System.Net.Sockets.TcpClient("127.0.0.1", 18765)) return true; }
                catch (System.Net.Sockets.SocketException) { return false; }
            }, 10000), "no upload server");
            return server;
        }

        private void AnswerLogin(string password, DialogResult onError)
        {
            ui.Answer = (f, text) =>
            {
                // The login form is filled in each time it appears.
                if (f is Authentication)
                {
                    Ui.Find<TextBox>(f, "user").Text = "john";
                    Ui.Find<TextBox>(f, "company").Text = "acme";
                    Ui.Find<TextBox>(f, "password").Text = password;
                }
                // Only messages containing "incorrect" get onError; every other dialog is answered
                // with OK.
                return text.Contains("incorrect") ? onError : DialogResult.OK;
            };
        }

        [Fact]
        public void UploadIsStoredAndAWrongPasswordRefused()
        {
            WithForm(() =>
            {
                var server = UploadServer(out string store);
                try
                {
                    // The JSON comes from a download made by the data tests, not from this window.
                    string json = DataTests.Download().ToJSON();
                    AnswerLogin("secret", DialogResult.Cancel);
                    // Called directly on the window's thread, with a new worker and new event
                    // arguments.
                    form.ServerSendJSON(json, new BackgroundWorker(), new DoWorkEventArgs(null));
                    Assert.Equal(new[] { "Authentication", "Data was succesfuly send" }, ui.Dialogs);
                    // A single stored file holds the six spectrum entries that were sent.
                    Assert.Equal(6, Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Directory.GetFiles(store).Single()))["spectrum"].Count());

                    ui.Dialogs.Clear();
                    AnswerLogin("guess", DialogResult.Cancel);
                    // A wrong password must store nothing.
                    form.ServerSendJSON(json, new BackgroundWorker(), new DoWorkEventArgs(null));
                    Assert.Equal(new[] { "Authentication", "Username or password incorrect" }, ui.Dialogs);
                    Assert.Single(Directory.GetFiles(store));

                    // A password with & and + in it arrives whole.
                    ui.Dialogs.Clear();
                    AnswerLogin("s&p+1", DialogResult.Cancel);
                    form.ServerSendJSON(json, new BackgroundWorker(), new DoWorkEventArgs(null));
                    Assert.Equal(new[] { "Authentication", "Data was succesfuly send" }, ui.Dialogs);
                }
                finally
                {
                    // Killed even when an assertion fails, so the port is free for the next upload
                    // test.
                    server.Kill();
                }
            });
        }

        [Fact]
        public void SendThisAndOpenAndSendUpload()
        {
            WithForm(() =>
            {
                var server = UploadServer(out string store);
                try
                {
                    Download();
                    AnswerLogin("secret", DialogResult.Cancel);
                    // The send runs on a worker, but its dialogs belong to the window's thread.
                    var answer = ui.Answer;
                    bool otherThread = false;
                    ui.Answer = (f, text) =>
                    {
                        otherThread |= f.InvokeRequired;
                        return answer(f, text);
                    };
                    // The send runs on the window's send worker, so completion is awaited below.
                    Call("MenuItemSendThisJSON_Click", form, EventArgs.Empty);
                    // Done once the store holds one file and the send worker is idle.
                    Assert.True(Ui.Pump(() => Directory.GetFiles(store).Length == 1 && !Field<BackgroundWorker>("backgroundWorkerSend").IsBusy), "not sent: " + string.Join(" | ", ui.Dialogs));

                    var file = TempFile(".TXT");
                    // A JSON file with a .TXT extension is opened and then sent.
                    File.WriteAllText(file, DataTests.Download().ToJSON());
                    // The open dialog gets this file, and the login form is filled in the same way
                    // as before.
                    AnswerFile(file, (f, text) =>
                    {
                        if (f is Authentication)
                        {
                            Ui.Find<TextBox>(f, "user").Text = "john";
                            Ui.Find<TextBox>(f, "company").Text = "acme";
                            Ui.Find<TextBox>(f, "password").Text = "secret";
                        }
                        return DialogResult.OK;
                    });
                    // Checks the first send only; its dialogs must have been answered on the
                    // window's thread.
                    Assert.False(otherThread);
                    Call("MenuItemOpenJSON_Click", form, EventArgs.Empty);
                    // The opened file is stored as a second upload.
                    Assert.True(Ui.Pump(() => Directory.GetFiles(store).Length == 2 && !Field<BackgroundWorker>("backgroundWorkerSend").IsBusy), "not sent: " + string.Join(" | ", ui.Dialogs));
                }
                finally
                {
                    // Killed even when an assertion fails.
                    server.Kill();
                }
            });
        }
    }
}
