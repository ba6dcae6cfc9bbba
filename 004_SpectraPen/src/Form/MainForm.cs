/*
 * Main window that drives a spectrometer device through one shared Device object and shows each
 * data set as a tab whose Tag holds a SpectrumView. Device messages arrive through OnMessage, are
 * moved onto the UI thread and routed to handlers that update the status strip, parse downloaded
 * memory or re-run UpdateControls, which decides what is enabled. Parsing downloaded data, loading
 * .spec files and sending JSON each run on their own BackgroundWorker, paired with a reused
 * ProgressDialog whose Cancel button cancels whichever worker is busy. Closing a tab or the window
 * first asks about unsaved data, and an optional online control tab is built from XML read from
 * the device and cached in onlineViewXml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using SpectraPen.Unit;
using DeviceLib;
using SpectraPen.Unit.Data;
using System.Threading.Tasks;
using System.Net.Security;
using OnlineControl;
using Command= DeviceLib.Command;
using DeviceLib.Unit;
using SpectraPen.Unit.Data.ExportClasses;
using OnlineControl.XmlParsing;
using OnlineControl.Controls.UserControls;


namespace SpectraPen.Form
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// One progress dialog per background worker (load, parse, send); each is shown and hidden
        /// across runs rather than recreated.
        /// </summary>
        private ProgressDialog dialogLoad = new ProgressDialog();
        private ProgressDialog dialogParse = new ProgressDialog();
        private ProgressDialog dialogSend = new ProgressDialog();

        /// <summary>
        /// A tab captioned MEASURE_DATA_TEXT holds downloaded data that has never been saved, so
        /// CheckSaveData always asks about it. ONLINE_CONTROL_TEXT is both the Name and the Text of
        /// the online control tab, which holds no SpectrumView and is skipped by the save and close
        /// prompts.
        /// </summary>
        private const string MEASURE_DATA_TEXT = "Measure Data";
        private const string ONLINE_CONTROL_TEXT = "Online Control";

        /// <summary>
        /// Separator handed to exports and to the online view; the constructor replaces the tab
        /// default with the stored setting, and InvokeListSeparator pushes a changed value to the
        /// online view.
        /// </summary>
        public char ListSeparator = '\t';
        /// <summary>
        /// Set by Build and left in place after its tab is removed; InvokeListSeparator only acts
        /// while it is not null.
        /// </summary>
        private OnlineControl.OnlineView view;
        /// <summary>
        /// Filled once by the device's "OC" command, then reused by Build and by the command
        /// description window.
        /// </summary>
        private string onlineViewXml;
        
        /// <summary>
        /// Chosen once per form: FakeIO when Program.FakeDevice is set, otherwise SerialIO. Every
        /// Device.Get call in this form passes this same instance.
        /// </summary>
        private IO FIO = Program.FakeDevice ? (IO)new FakeIO() : new SerialIO();
        
        private Device device;
        /// <summary>
        /// Taken from the connect message and passed into RawDataV2 when downloaded data is parsed.
        /// </summary>
        private string DeviceInfo;

        public MainForm()
        {
            InitializeComponent();
            System.Threading.Thread.CurrentThread.Name = "MainThread";
            device = Device.Get(FIO);
            // Attached only after InitializeComponent, because every message handler writes to the
            // form's controls.
            device.OnMessage += OnMessage;
            ListSeparator = Setting.ReadListSeparator();
        }

        /// <summary>
        /// Device messages may come from another thread. Invoke runs the call again on the UI
        /// thread and blocks until it finishes, so a handler's writes to the message, such as the
        /// index SelectDevice stores, are done before the sender continues.
        /// </summary>
        private void OnMessage(DeviceLib.Message msg)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => OnMessage(msg)));
                return;
            }
            try
            {
                // ERROR messages are dropped, Info and unknown IDs go to the status label, and an
                // exception in any handler is only logged, never shown.
                switch (msg.ID)
                {
                    case MessageID.Select:
                        SelectDevice(msg as MessageSelect);
                        break;

                    case MessageID.Connect:
                        ConnectDevice(msg as MessageConnect);
                        break;

                    case MessageID.Disconnect:
                        DisconnectDevice();
                        break;

                    case MessageID.OpenWork:
                        WorkStart(msg);
                        break;

                    case MessageID.CloseWork:
                        WorkEnd(msg);
                        break;

                    case MessageID.Info:
                        StripStatus.Text = msg.ToText();
                        break;

                    case MessageID.Data:
                        ParseData(msg as MessageData);
                        break;

                    case MessageID.Selected:
                        UpdateControls();
                        break;

                    case MessageID.ERROR:
                        break;

                    default:
                        StripStatus.Text = msg.ToText();
                        break;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// Turns a Data message into a new "Measure Data" tab: RawDataV2 is built from the bytes,
        /// the connect info and the device's configuration constants, then the page is handed to
        /// the parse worker. A null payload is ignored without a message.
        /// </summary>
        private void ParseData(MessageData msg)
        {
            try
            {
                var data = msg.Data;

                if (data == null)
                    return;

                var device = Device.Get(FIO);
                
                try
                {

                    var raw = new SpectraPen.Unit.DataV2.RawDataV2(data, DeviceInfo, device.Cfg.device.sconst, device.Cfg.device.iconst);
                    var view = new TabPage(MEASURE_DATA_TEXT);
                    var arg = new Arguments(raw, view);
                    // The dialog is reused, so the handler is removed before it is added again.
                    dialogParse.Canceled -= buttonCancel_Click;
                    dialogParse.Canceled += buttonCancel_Click;
                    dialogParse.ChangeLabel = "Reading data...";
                    dialogParse.Show();
                    // If the parse worker is still busy, RunWorkerAsync throws
                    // InvalidOperationException, which the inner catch shows, logs, and answers by
                    // dumping the bytes.
                    backgroundWorkerParse.RunWorkerAsync(arg);
                }
                catch (Exception exce)
                {
                    System.Windows.Forms.MessageBox.Show(exce.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    log.Error(exce);
                    LogParsingData(msg.Data);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                LogParsingData(msg.Data);
            }
        }

        /// <summary>
        /// Writes the bytes that failed to parse to a binary file through ParseDataErrorLogger,
        /// after noting it in the log.
        /// </summary>
        private void LogParsingData(byte[] data)
        {
            log.Info("Writing error data to binary file in ProgramData");
            ParseDataErrorLogger.SaveToBinaryFile(data);
        }

        /// <summary>
        /// StripVersion is the text CheckFirmware reads on the next UpdateControls; it is cleared
        /// here after the update has run.
        /// </summary>
        private void DisconnectDevice()
        {
            UpdateControls();
            StripDevice.Text = "Device: Not Connected";
            StripVersion.Text = string.Empty;
        }

        /// <summary>
        /// Disabling the main menu for the whole device operation also blocks closing the window,
        /// since MainForm_FormClosing refuses to close while the menu is disabled.
        /// </summary>
        private void WorkStart(DeviceLib.Message msg)
        {
            MainMenu.Enabled = false;
            StripStatus.Text = msg.ToText();
        }

        private void WorkEnd(DeviceLib.Message msg)
        {
            // Undoes WorkStart and refreshes the controls, because the operation may have changed
            // the device's memory or busy state.
            StripStatus.Text = string.Empty;
            MainMenu.Enabled = true;
            UpdateControls();
        }

        /// <summary>
        /// StripVersion must be set before UpdateControls runs, because the online control check
        /// parses it; DeviceInfo is kept for later parses.
        /// </summary>
        private void ConnectDevice(MessageConnect msg)
        {
            StripDevice.Text = msg.ToText();
            StripVersion.Text = msg.Version;
            DeviceInfo = msg.Info;
            UpdateControls();
        }

        /// <summary>
        /// Recomputes every enable state from the device, the registration and the tab selection.
        /// Example: device ready, not busy, MemoryLast 0 gives Download and Memory Erase disabled
        /// but Update Firmware and Attach GPS enabled.
        /// </summary>
        private void UpdateControls()
        {
            var device = Device.Get(FIO);
            var ready = device.Ready;
            var busy = device.Busy;
            var last = device.MemoryLast;
            var size = device.MemorySize;

            buttonDownload.Enabled = ready && !busy && last > 0;
            updateFirmwareMenu.Enabled = ready && !busy;
            deviceMemoryEraseMenu.Enabled = ready && !busy && last > 0;
            attachGPSmenu.Enabled = ready && !busy;

            var registered = Registration.isRegistered();
            var firm = CheckFirmware(StripVersion.Text);
            // Online control needs a ready, idle device, a registration and firmware that passes
            // CheckFirmware; its Online Commands help entry is shown exactly when it is enabled.
            onlineControlToolStripMenuItem.Enabled = ready && !busy && registered && firm;
            onlineCommandsToolStripMenuItem.Visible = onlineControlToolStripMenuItem.Enabled;

            // TabControl reports SelectedIndex -1 when there are no tabs.
            bool anyTabSelected = TabView.SelectedIndex >= 0;
            if (!registered)
            {
                this.Text = "SpectraPen (Not registered)";
            }
            else
            {
                this.Text = "SpectraPen";
            }

            // The single & evaluates both sides but gives the same result as && for bools. Data
            // actions need a registration and a selected tab; Open and Send and the Send JSON
            // submenu need only the registration.
            buttonExport.Enabled = registered & anyTabSelected;
            buttonSave.Enabled = registered & anyTabSelected;
            menuSave.Enabled = registered & anyTabSelected;
            menuExport.Enabled = registered & anyTabSelected;
            MenuItemExportJSON.Enabled = registered & anyTabSelected;
            MenuItemSendJSON.Enabled = registered;
            MenuItemSendThisJSON.Enabled = registered & anyTabSelected;
            MenuItemOpenJSON.Enabled = registered;

            // Close entries need only a selected tab, registered or not.
            menuClose.Enabled = anyTabSelected;
            menuCloseAll.Enabled = anyTabSelected;

            if (ready)
            {
                // For example MemoryLast 1024 and MemorySize 65536 show "1024 of 65536 bytes
                // used".
                StripMemory.Text = $"{last} of {size} bytes used";
            }
            else
            {
                StripMemory.Text = string.Empty;
            }
            // The Send JSON submenu is hidden at the end of every update, whatever Enabled state
            // was set above.
            MenuItemSendJSON.Visible = false;
        }

        /// <summary>
        /// Reads the third character of the version text as a single digit. "1.3.0" gives '3', so 3
        /// &gt;= 3 is true; "1.2.5" gives 2 and false. A non-digit leaves TryParse at 0, and null
        /// or empty gives false without parsing.
        /// </summary>
        private bool CheckFirmware(string version)
        {
            var result =false;
            if (!string.IsNullOrEmpty(version))
            {
                int iVersion;
                int.TryParse(version[2].ToString(), out iVersion);
                result = (iVersion >= 3);
            }
            return result;
        }

        /// <summary>
        /// With more than one candidate the user picks one in a modal SelectForm and the choice is
        /// written to msg.Index; with one or none the message is left untouched.
        /// </summary>
        private void SelectDevice(MessageSelect msg)
        {
            if (msg.Names.Count > 1)
            {
                var dialog = new SelectForm() { Names = msg.Names, StartPosition = FormStartPosition.CenterParent };
                
                using (dialog)
                {
                    dialog.ShowDialog(this);
                    msg.Index = dialog.Index;                    
                }
            }
        }

        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TryConnect();
        }

        private void updateFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateFirmware();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The || short-circuits: while device work is running no save prompt appears and the
            // close is refused. Otherwise a Cancel in the save prompts keeps the window open.
            e.Cancel = !MainMenu.Enabled || CheckAndSaveAllData() == CustomDialogResult.Cancel;
            
            // Unsubscribed only when the close goes ahead, so later device messages do not reach a
            // closed form.
            if (!e.Cancel)
                device.OnMessage -= OnMessage;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonDownload_Click(object sender, EventArgs e)
        {
            // A busy device ignores the click instead of starting a second memory read.
            if (!Device.Get(FIO).Busy)
            {
                Download();
            }
        }

        private void loadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadFromFile();
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveActualPage();
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            LoadFromFile();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveActualPage();
        }

        private void TryConnect()
        {
            // Only starts the connection; nothing here waits on it or uses a result.
            Device.Get(this.FIO).Connect();
        }

        private void UpdateFirmware()
        {
            // Nothing is uploaded unless the user confirms a .bxn file in the dialog.
            if (OpenFirmware.ShowDialog() == DialogResult.OK)
                Device.Get(FIO).UploadFirmware(OpenFirmware.FileName);
        }

        private void Download()
        {
            // Only starts the memory read; nothing here waits on it or uses a result.
            Device.Get(FIO).MemoryRead();
        }

        /// <summary>
        /// Saves the selected tab's SpectrumView data and tells whether it was saved. The online
        /// control tab has no SpectrumView in Tag, hence the early return.
        /// </summary>
        private bool SaveActualPage()
        {
            var page = TabView.SelectedTab;
            if (page.Name == ONLINE_CONTROL_TEXT)
            {
                return false;
            }

            if (page == null)
                return false;

            if (saveFileDialogSpectrum.ShowDialog() != DialogResult.OK)
                return false;

            string name = saveFileDialogSpectrum.FileName;

            //save
            var control = (SpectrumView)page.Tag;
            if (control == null)
                return false;

            // The caption becomes the file path, so CheckSaveData stops treating the tab as
            // unsaved downloaded data and asks only once Data.Modified is set.
            control.Data.SaveTo(name);
            page.Text = name;
            return true;
        }

        /// <summary>
        /// The new tab is captioned with the full path and only joins the TabView when the load
        /// worker completes, so a failed load leaves no empty tab behind.
        /// </summary>
        private void LoadFromFile()
        {
            if (openFileDialogSpectrum.ShowDialog() != DialogResult.OK)
                return;

            var filename = openFileDialogSpectrum.FileName;
            var msgArgument = new Arguments(new System.Windows.Forms.TabPage(filename), filename);

            this.dialogLoad.Canceled -= buttonCancel_Click;
            this.dialogLoad.Canceled += buttonCancel_Click;
            this.dialogLoad.ChangeLabel = "Loading data...";
            try
            {
                this.dialogLoad.Show();
                // A busy load worker makes RunWorkerAsync throw; the catch shows and logs that
                // error.
                this.backgroundWorkerLoad.RunWorkerAsync(msgArgument);
            }
            catch (Exception fileLoadError)
            {
                System.Windows.Forms.MessageBox.Show(fileLoadError.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                log.Error(fileLoadError);
            }
        }

        /// <summary>
        /// Closes the selected tab after the save prompt: Yes keeps the tab only when the save is
        /// not made, No discards, Cancel keeps it. The online control tab closes without a prompt.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var page = TabView.SelectedTab;

                if (page == null)
                    return;

                if (page.Text != ONLINE_CONTROL_TEXT)
                {
                    switch (CheckSaveData(page, false))
                    {
                        case CustomDialogResult.Yes:
                            // A save that was not made keeps the page open.
                            if (!SavePage(page))
                                return;
                            break;
                        case CustomDialogResult.No:
                            break;

                        case CustomDialogResult.Cancel:
                            return;
                        default:
                            break;
                    }
                }


                // The focus leaves first: Mono re-enters the tab control with a stale index when
                // the focused control goes with its page.
                TabView.Focus();
                TabView.TabPages.Remove(page);
                UpdateControls();
            }
            catch (Exception closeError)
            {
                System.Windows.Forms.MessageBox.Show(closeError.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                log.Error(closeError);
            }
        }

        /// <summary>
        /// Asks about each data tab in order. Cancel stops and is returned; NoToAll stops asking,
        /// so the remaining tabs are dropped unsaved; Yes saves that tab. With no data tabs the
        /// result is No; callers compare only against Cancel.
        /// </summary>
        private CustomDialogResult CheckAndSaveAllData()
        {
            var result = CustomDialogResult.No;
            foreach (TabPage p in TabView.TabPages)
            {
                if (p.Text != ONLINE_CONTROL_TEXT)
                {
                    result = CheckSaveData(p, true);

                    if (result == CustomDialogResult.Cancel)
                        break;

                    if (result == CustomDialogResult.NoToAll)
                        break;

                    // A save that was not made cancels, so nothing unsaved is closed.
                    if (result == CustomDialogResult.Yes && !SavePage(p))
                        return CustomDialogResult.Cancel;
                }
            }
            return result;
        }

        /// <summary>
        /// Downloaded "Measure Data" is always asked about; other tabs only when their data is
        /// modified, and an unmodified tab returns No with no dialog. saveAllDialog selects
        /// CloseAllMessageBox instead of the standard Yes/No/Cancel box, whose answer
        /// GetCloseAllResult converts.
        /// </summary>
        private CustomDialogResult CheckSaveData(TabPage page,bool saveAllDialog = false)
        {
            var control = page.Tag as SpectrumView;
            string caption;
            string text = string.Empty;

            if (page.Text == MEASURE_DATA_TEXT)
            {
                text = "Do you want to save downloaded data?";
                caption = "Data not saved";
            }
            else if (control.Data.Modified)
            {
                text = $"Save changes in data \"{page.Text}\"";
                caption = "Data modified";
            }
            else
            {
                return CustomDialogResult.No;                
            }

            if (saveAllDialog)
            {
                return CloseAllMessageBox.Show(this,caption, text);
            }

            return System.Windows.Forms.MessageBox.Show(text, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question).GetCloseAllResult();
        }

        /// <summary>
        /// Selects the page first because SaveActualPage only works on the selected tab; the
        /// selection stays on that page afterwards.
        /// </summary>
        private bool SavePage(TabPage page)
        {
            TabView.SelectedTab = page;
            return SaveActualPage();
        }

        /// <summary>
        /// Clears every tab, the online control tab included, once no save prompt was cancelled.
        /// </summary>
        private void closeAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (CheckAndSaveAllData() == CustomDialogResult.Cancel)
                return;
            TabView.Focus();
            TabView.TabPages.Clear();
            UpdateControls();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dlg = new About() { StartPosition = FormStartPosition.CenterParent };

            using (dlg)
            {
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Asks for export items and interpolation in ExportForm, which the view pre-fills through
        /// CheckVisibleTab, then for path and file settings; a cancel in either dialog or an empty
        /// item list ends without exporting.
        /// </summary>
        private async void menuExport_Click(object sender, EventArgs e)
        {
            var page = TabView.SelectedTab;
            if (page == null)
                return;
            var view = (SpectrumView)page.Tag;
            if (view == null)
                return;

            ExportSettings exportSettings = null;
            string exportPath = string.Empty;

            var dlg = new ExportForm() { FormBorderStyle = FormBorderStyle.FixedToolWindow, StartPosition = FormStartPosition.CenterParent };
            using (dlg)
            {
                view.CheckVisibleTab(dlg);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                IReadOnlyCollection<Unit.Data.ExportClasses.ExportItem> exportItems = dlg.ExportItems;
                if (exportItems.Count == 0)
                    return;
                
                var dlgFileSettings = new ExportFileSettingsForm() { FormBorderStyle = FormBorderStyle.FixedToolWindow, StartPosition = FormStartPosition.CenterParent };
                using(dlgFileSettings){
                    if(dlgFileSettings.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    
                    exportPath = dlgFileSettings.FilePath;
                    exportSettings = new ExportSettings(exportItems, dlg.Interpolation, dlgFileSettings.ExportFileSettings);
                }
            }

            try
            {
                if (view == null) return;

                ProgressDialog progress = new ProgressDialog();
                progress.ChangeLabel = "Exporting data...";
                using (progress)
                {
                    progress.Show();
                    // ExportToFile runs on a pool thread while the progress dialog is shown; the
                    // await returns to the UI thread, so the dialog is disposed there, and an
                    // exception from the export is rethrown here and reported by the catch below.
                    await Task.Run(() =>
                   {
                       view.ExportToFile(exportPath, exportSettings, ListSeparator);
                   });
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Error);
                log.Error(ex);
            }
        }

        /// <summary>
        /// Serialises the selected data with ToJSON and writes it in one piece to the chosen file;
        /// WriteAllText replaces an existing file.
        /// </summary>
        private void MenuItemExportJSON_Click(object sender, EventArgs e) // export
        {
            var page = TabView.SelectedTab;
            if (page.Name == ONLINE_CONTROL_TEXT)
            {
                return;
            }

            if (page == null)
                return;
            var view = (SpectrumView)page.Tag;
            if (view == null)
                return;

            var json = view.Data.ToJSON();
            if (saveFileDialogJson.ShowDialog() != DialogResult.OK)
                return;
        
            System.IO.File.WriteAllText(saveFileDialogJson.FileName, json);
        }

        //  Gps

        private void attachGPSFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Searches removable and fixed drives other than A: and B: in GetDrives order. On each
            // drive it checks, in this order, for a *.evr file in the root (first match),
            // gpslog.dat in the root, then the Garmin Current.gpx path; the first hit ends the
            // search.
            var driveInfos = DriveInfo.GetDrives();
            var gpxPath = string.Empty;

            foreach (var driveInfo in driveInfos)
            {
                if (driveInfo.DriveType == DriveType.Removable || driveInfo.DriveType == DriveType.Fixed)
                {
                    if (driveInfo.Name == "A:\\" || driveInfo.Name == "B:\\")
                        continue;
                    try
                    {
                        // Without a SearchOption, GetFiles looks only in the drive's root folder.
                        string[] evrFiles = System.IO.Directory.GetFiles(driveInfo.Name, "*.evr");
                        if (evrFiles.Length > 0)
                        {
                            gpxPath = evrFiles[0];
                            break;
                        }
                        string gpsPath = driveInfo.Name + "gpslog.dat";
                        if (File.Exists(gpsPath))
                        {
                            gpxPath = gpsPath;
                            break;
                        }

                        gpsPath = driveInfo.Name + "Garmin\\GPX\\Current\\Current.gpx";
                        if (File.Exists(gpsPath))
                        {
                            gpxPath = gpsPath;
                            break;
                        }
                    }
                    catch
                    {
                        // A drive that cannot be read, such as one not ready, is logged and
                        // skipped so the search goes on with the next drive.
                        log.ErrorFormat("Disk:{0} unknown error", driveInfo.Name);
                    }
                }
            }

            if (gpxPath == String.Empty)
            {
                System.Windows.Forms.MessageBox.Show("Gps file not found");
                log.Info("Gps file not found");
                return;
            }

            var page = TabView.SelectedTab;

            if (page == null)
            {
                System.Windows.Forms.MessageBox.Show("No Data selected");
                log.Info("No Data selected");
                return;
            }


            var control = (SpectrumView)page.Tag;
            if (control == null)
            {
                System.Windows.Forms.MessageBox.Show("Can not add gps coordinates to the selected data");
                log.Info("Can not add gps coordinates to the selected data");
                return;
            }

            // records counts measure and flash records together, and attached is how many got
            // coordinates, e.g. "Attached 7 from 10 records".
            var records = control.Data.MeasureData.Count + control.Data.FlashList.Count;
            var attached = control.AddGPS(gpxPath);

            System.Windows.Forms.MessageBox.Show($"Attached {attached} from {records} records");
            log.InfoFormat("Attached {0} from {1} records", attached, records);
        }

        //  Erase
        private void deviceMemoryEraseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Erasing needs an explicit Yes; any other answer leaves the device memory alone.
            var result = System.Windows.Forms.MessageBox.Show("Are you sure you want to erase device memory?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                MemoryErase();    
            }
        }

        private void MemoryErase()
        {
            Device.Get(FIO).MemoryErase();
        }

        private void TabView_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void MainMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Sets the first enable state before any device message has arrived.
            UpdateControls();
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dlg = new SettingsFrom(this) { StartPosition = FormStartPosition.CenterParent };
            
            using (dlg)
            {
                dlg.ShowDialog(this);
            }
        }

        private void registrationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // When a key is already present the user must confirm before a new one is entered.
            if (Registration.isRegistered())
            {
                var result = System.Windows.Forms.MessageBox.Show("This application is already registred. Do you want to input new key?", "Information", MessageBoxButtons.YesNo);
                if (result == DialogResult.No || result == DialogResult.None)
                {
                    return;
                }
            }
            var dlg = new RegistrationForm() { StartPosition = FormStartPosition.CenterParent };
            using(dlg)
            {
                dlg.ShowDialog(this);
            }
            // Registration gates most data actions and the window title, so they are recomputed
            // after the dialog whatever it did.
            UpdateControls();
        }

        /// <summary>
        /// Reads a chosen JSON text file and hands its content to the send worker.
        /// </summary>
        private void MenuItemOpenJSON_Click(object sender, EventArgs e)
        {
            

            if (openFileDialogJSON.ShowDialog() != DialogResult.OK)
                return;

            var path = openFileDialogJSON.InitialDirectory + openFileDialogJSON.FileName;

            var jsonString = string.Empty;
            try { 
            using (StreamReader reader = new StreamReader(path))
            {
                string line = string.Empty;
                while ((line = reader.ReadLine()) != null)
                {
                    // Lines are joined with no separator, so the line breaks of the file are
                    // dropped from the sent text.
                    jsonString += line;
                }
            }
            }
            catch (Exception ex)
            {
                // A read failure is shown and nothing is sent.
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return;
            }

            this.dialogSend.Canceled -= buttonCancel_Click;
            this.dialogSend.Canceled += buttonCancel_Click;
            this.dialogSend.ChangeLabel = "Sending data...";
            try
            {
                this.dialogSend.Show();
                this.backgroundWorkerSend.RunWorkerAsync(jsonString);
            }
            catch (Exception error)
            {
                log.Error(error);
            }
        }

        private void MenuItemSendThisJSON_Click(object sender, EventArgs e)
        {
            var page = TabView.SelectedTab;
            if (page.Name == ONLINE_CONTROL_TEXT)
            {
                return;
            }

            if (page == null)
                return;
            var view = (SpectrumView)page.Tag;
            if (view == null)
                return;

            // The JSON is built on the UI thread before the worker starts; the worker only sends
            // it.
            string jsonData = view.Data.ToJSON();
            this.dialogSend.Canceled -= buttonCancel_Click;
            this.dialogSend.Canceled += buttonCancel_Click;
            this.dialogSend.ChangeLabel = "Sending data...";
            try
            {
                this.dialogSend.Show();
                this.backgroundWorkerSend.RunWorkerAsync(jsonData);
            }
            catch (Exception send)
            {
                System.Windows.Forms.MessageBox.Show(send.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Error);
                log.Error(send);
            }
        }

        /// <summary>
        /// Runs on the send worker. Each pass asks for user name, company and password through the
        /// Authentication dialog on the UI thread, posts the data and shows the server's numeric
        /// answer through ConnectionDialogs. The loop repeats only when the user picks Retry or
        /// when an exception was caught; a null credential field ends it.
        /// </summary>
        public bool ServerSendJSON(string json, BackgroundWorker worker, DoWorkEventArgs e)
        {
            var dialog = DialogResult.Retry;

            while(dialog == DialogResult.Retry)
            {
                var enter = new Authentication() { StartPosition = FormStartPosition.CenterParent };
                using (enter)
                {
                    // The send runs on a worker, so its dialogs are shown on the window's thread.
                    Invoke(new MethodInvoker(() => enter.ShowDialog(this)));
                    if (enter.UserName == null || enter.Company == null || enter.Password == null)
                        return false;
                    enter.Hide();
                }

                try
                {
                    //Web request
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["UploadAddress"]);
                    // Accepts a server certificate only when there were no SSL policy errors.
                    ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(AcceptValidCertificates);
                    string jsonContent = "{\"userName\":" + enter.UserName + ",\"password\":" + enter.Password + ",\"companyName\":" + enter.Company + ",\"jsonData\":" + json + "}";
                    // The form value is URL-encoded, so no character of it can end the field.
                    string jsonRequest = "jsonQuery=";
                    // The whole JSON wrapper becomes the single form field jsonQuery, then is sent
                    // as UTF-8 bytes whose count sets ContentLength.
                    jsonRequest += WebUtility.UrlEncode(jsonContent);
                    byte[] sentData = System.Text.Encoding.UTF8.GetBytes(jsonRequest);
                    Check(worker, e);

                    request.UseDefaultCredentials = false;
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                    request.ContentLength = sentData.Length;
                    request.UserAgent = ".NET Framework WINE Client";
                    Check(worker, e);

                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(sentData, 0, sentData.Length);
                    }
                    Check(worker, e);

                    //Web response
                    string responseData;
                    using (TextReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
                    {
                        responseData = reader.ReadToEnd();
                    }
                    // The response body must be a number; text that is not one throws
                    // FormatException, which the general catch below shows before asking for
                    // credentials again.
                    short response = System.Convert.ToInt16(responseData);
                    dialog = (DialogResult)Invoke(new Func<DialogResult>(() => ConnectionDialogs(response)));
                }
                catch (UriFormatException uriFail)
                {
                    Invoke(new MethodInvoker(() => System.Windows.Forms.MessageBox.Show(uriFail.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                    log.Error(uriFail);
                    // The continue keeps dialog at Retry, so every caught failure leads back to
                    // the credentials prompt.
                    continue;
                }
                catch (IOException streamFail)
                {
                    Invoke(new MethodInvoker(() => System.Windows.Forms.MessageBox.Show(streamFail.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                    log.Error(streamFail);
                    continue;
                }
                catch (Exception fail)
                {
                    Invoke(new MethodInvoker(() => System.Windows.Forms.MessageBox.Show(fail.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Error)));
                    log.Error(fail);
                    continue;
                }
            }
            return false;
        }

        public bool AcceptValidCertificates(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }


        /// <summary>
        /// Maps the server's status code to a message box. 0 reports success with OK; -1 to -5 name
        /// the failing part with Retry and Cancel, where Retry starts a new attempt with fresh
        /// credentials. Example: "-2" shows "Username or password incorrect". Any other code
        /// returns OK with no message, which ends the send loop.
        /// </summary>
        public DialogResult ConnectionDialogs(int response)
        {
            DialogResult error;
            switch (response)
            {
                case 0:
                    error = System.Windows.Forms.MessageBox.Show("Data was succesfuly send", "Spectrapen - Server error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;

                case -1:
                    error = System.Windows.Forms.MessageBox.Show("Company name incorrect", "Spectrapen - Server error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                    break;

                case -2:
                    error = System.Windows.Forms.MessageBox.Show("Username or password incorrect", "Spectrapen - Server error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                    break;

                case -3:
                    error = System.Windows.Forms.MessageBox.Show("Error while parsing jsonData", "Spectrapen - Server error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                    break;

                case -4:
                    error = System.Windows.Forms.MessageBox.Show("Error parsing date", "Spectrapen - Server error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                    break;

                case -5:
                    error = System.Windows.Forms.MessageBox.Show("Database error", "Spectrapen - Server error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                    break;

                default:
                    error = DialogResult.OK;
                    break;
            }
            return error;
        }

        private void backgroundWorkerParse_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            // A cancel requested before the worker started ends it before any view is built.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            e.Result = ParseSpectrumView((Arguments)e.Argument, worker, e);
        }

        /// <summary>
        /// Builds the SpectrumView on the worker thread and stores it in the page's Tag, which
        /// save, export, GPS and close code read back later; SetData runs before the view is placed
        /// on the page.
        /// </summary>
        private TabPage ParseSpectrumView(Arguments data, BackgroundWorker worker, DoWorkEventArgs e)
        {
            var spectrumView = new SpectrumView();
            Check(worker, e);
            data.Page.Tag = spectrumView;
            Check(worker, e);
            spectrumView.Dock = DockStyle.Fill;
            Check(worker, e);
            spectrumView.SetData(data.Data);
            Check(worker, e);
            data.Page.Controls.Add(spectrumView);
            Check(worker, e);
            return data.Page;
        }

        /// <summary>
        /// On error the tab is dropped and the dialog hidden. On success the new tab is added and
        /// selected, and UpdateControls always runs at the end so the data actions match the new
        /// selection.
        /// </summary>
        private void backgroundWorkerParse_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                System.Windows.Forms.MessageBox.Show(dialogParse, e.Error.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                log.Error(e.Error.Message);
                dialogParse.Hide();
                return;
            }

            try
            {
                TabView.TabPages.Add((TabPage)e.Result);
                TabView.SelectTab((TabPage)e.Result);
                // The device memory is erased only once its data stands in a tab; a failed or
                // cancelled parse leaves it on the device.
                if (Setting.ReadAutoErase())
                {
                    MemoryErase();
                }
            }
            catch (Exception finish)
            {
                System.Windows.Forms.MessageBox.Show(dialogParse, finish.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                dialogParse.Hide();
                UpdateControls();
            }
        }

        private void backgroundWorkerLoad_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            // The page comes back in e.Result and is only added to TabView by
            // backgroundWorkerLoad_RunWorkerCompleted.
            e.Result = LoadSpectrumView((Arguments)e.Argument, worker, e);
        }

        /// <summary>
        /// Unlike the parse path, the view is put on the page before loading. dialogLoad is passed in
        /// so the view can use the progress dialog while reading the file.
        /// </summary>
        private TabPage LoadSpectrumView(Arguments arg, BackgroundWorker worker, DoWorkEventArgs e)
        {
            var spectrumView = new SpectrumView();
            Check(worker, e);
            arg.Page.Tag = spectrumView;
            Check(worker, e);
            spectrumView.Dock = DockStyle.Fill;
            Check(worker, e);
            arg.Page.Controls.Add(spectrumView);
            Check(worker, e);
            spectrumView.LoadFromFile(dialogLoad, arg.Name);
            Check(worker, e);
            return arg.Page;
        }

        /// <summary>
        /// Only flags the run as cancelled; the steps after each call still run, and the completed
        /// handler sees Cancelled set.
        /// </summary>
        public void Check(BackgroundWorker worker, DoWorkEventArgs e)
        {
            if (worker.CancellationPending)
                e.Cancel = true;
        }

        /// <summary>
        /// On error the dialog is hidden before the message box so it does not stay over the error.
        /// For a cancelled run, reading e.Result throws, and the catch below shows that error.
        /// </summary>
        private void backgroundWorkerLoad_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.dialogLoad.Hide();                
                System.Windows.Forms.MessageBox.Show(e.Error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                log.Error(e.Error);
                return;
            }

            try
            {
                TabView.TabPages.Add((TabPage)e.Result);
                TabView.SelectTab((TabPage)e.Result);
            }
            catch (Exception finish)
            {
                System.Windows.Forms.MessageBox.Show(finish.Message, "Spectrapen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                log.Error(finish);
            }
            finally
            {
                this.dialogLoad.Hide();
                UpdateControls();
            }
        }

        /// <summary>
        /// Shared by all three progress dialogs: a click cancels every worker that is busy, not
        /// only the one whose dialog was clicked.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (backgroundWorkerLoad.WorkerSupportsCancellation == true)
            {
                if (backgroundWorkerLoad.IsBusy)
                {
                    this.dialogLoad.ChangeLabel = "Canceling..";
                    backgroundWorkerLoad.CancelAsync();
                }
            }
            if (backgroundWorkerParse.WorkerSupportsCancellation == true)
            {
                if (backgroundWorkerParse.IsBusy)
                {
                    this.dialogParse.ChangeLabel = "Canceling..";
                    backgroundWorkerParse.CancelAsync();
                }
            }
            if (backgroundWorkerSend.WorkerSupportsCancellation == true)
            {
                if (backgroundWorkerSend.IsBusy)
                {
                    this.dialogSend.ChangeLabel = "Canceling..";
                    backgroundWorkerSend.CancelAsync();
                }
            }
        }

        private void backgroundWorkerSend_DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            // The worker's result is the return value of ServerSendJSON;
            // backgroundWorkerSend_RunWorkerCompleted does not read it.
            e.Result = ServerSendJSON((string)e.Argument, worker, e);
        }

        /// <summary>
        /// The send dialog is hidden on both paths; only an unhandled worker exception is shown and
        /// logged.
        /// </summary>
        private void backgroundWorkerSend_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.dialogSend.Hide();
                System.Windows.Forms.MessageBox.Show(e.Error.Message);
                log.Error(e.Error);
                return;
            }
            this.dialogSend.Hide();
            return;
        }

        /// <summary>
        /// CheckOnClick flips Checked before Click is raised, so Checked is already the new state:
        /// checked builds the tab if none exists, unchecked removes it.
        /// </summary>
        private void onlineControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var menuItem = (ToolStripMenuItem)sender;
            if (menuItem.Checked)
            {
                if (!CheckOC())
                {
                    // BuildAsync immediately invokes back onto the UI thread, so Build runs there;
                    // the task only postpones it until after this click handler returns.
                    Task.Factory.StartNew(() => BuildAsync(FIO));
                }
            }
            else
            {
                if (CheckOC())
                {
                    TabView.Focus();
                    foreach (TabPage p in TabView.TabPages)
                    {
                        if (p.Name == ONLINE_CONTROL_TEXT) TabView.TabPages.Remove(p);
                    }
                }
            }
        }

        private void BuildAsync(IO io)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => BuildAsync(io)));
                return;
            }

            Build(io);
        }

        /// <summary>
        /// Builds the online control tab from the device's XML, fetched once and then cached. The
        /// window is resized to the view plus a margin, e.g. a 600 x 400 view gives a 730 x 560
        /// window. On any failure the menu item is unchecked and the exception text is shown.
        /// </summary>
        private void Build(IO io)
        {

            XmlExtension extension = null;

            try
            {
                if (string.IsNullOrEmpty(this.onlineViewXml))
                {
                    var xml = Command.SPC(FIO, "OC");
                    onlineViewXml = (string)xml[0];
                }
                extension = new XmlExtension(onlineViewXml);

                view = new OnlineView(io);

                view = view.Build(extension, ListSeparator);

                Size = new Size(view.Size.Width + 130, view.Size.Height + 160);

                var tab = new TabPage();
                tab.Name = ONLINE_CONTROL_TEXT;
                tab.Text = ONLINE_CONTROL_TEXT;
                tab.Controls.Add(view);                
                TabView.TabPages.Add(tab);

                TabView.SelectTab(tab.Name);
            }
            catch (Exception exception)
            {
                extension = null;
                onlineControlToolStripMenuItem.Checked = false;
                System.Windows.Forms.MessageBox.Show("Can't read XML file. \n" + exception, "Error");
            }
        }

        /// <summary>
        /// Finds the online control tab by Name, the key Build assigns to it.
        /// </summary>
        private bool CheckOC()
        {
            foreach (TabPage p in TabView.TabPages)
            {
                if (p.Name == ONLINE_CONTROL_TEXT) return true;
            }
            return false;
        }

        /// <summary>
        /// Public so code outside this form can push a changed ListSeparator to the online view; it
        /// does nothing before the view has been built.
        /// </summary>
        public void InvokeListSeparator()
        {
            if (view != null)
            {
                view.InvokeSeparator(this, ListSeparator);
            }
        }

        /// <summary>
        /// Fetches the command XML if it is not cached, then shows its description in a modal
        /// window built on the fly; the control is disposed by the using and the window in the
        /// finally block.
        /// </summary>
        private void onlineCommandsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(onlineViewXml))
            {
                var xml = Command.SPC(FIO, "OC");
                onlineViewXml = (string)xml[0];
            }

            var descForm = new System.Windows.Forms.Form()
            {
                Text = "Command Description",
                Size = new Size(600, 400),
                StartPosition = FormStartPosition.CenterParent,
                MaximizeBox = false,
                MinimizeBox = false,
                ShowIcon = false
            };

            try
            {
                var command = new CommandDescriptionUC(new OnlineXml(onlineViewXml));
                command.Dock = DockStyle.Fill;
                command.Parent = descForm;

                using (command)
                {
                    descForm.ShowDialog(this);
                }
            }
            finally
            {
                if (descForm != null)
                {
                    descForm.Dispose();
                }
            }

        }

        /// <summary>
        /// One static log4net logger named after MainForm's type, shared by every handler in this
        /// form.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
