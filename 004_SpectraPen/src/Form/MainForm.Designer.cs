namespace SpectraPen.Form
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.MainMenu = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuExport = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemExportJSON = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemSendJSON = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemOpenJSON = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemSendThisJSON = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.menuClose = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCloseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateFirmwareMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.attachGPSmenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceMemoryEraseMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.onlineControlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateSoftwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.registrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.onlineCommandsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.DeviceStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.TabView = new System.Windows.Forms.TabControl();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.buttonDownload = new System.Windows.Forms.Button();
            this.MainStatus = new System.Windows.Forms.StatusStrip();
            this.StripDevice = new System.Windows.Forms.ToolStripStatusLabel();
            this.StripVersion = new System.Windows.Forms.ToolStripStatusLabel();
            this.StripMemory = new System.Windows.Forms.ToolStripStatusLabel();
            this.StripStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.OpenFirmware = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialogSpectrum = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialogSpectrum = new System.Windows.Forms.OpenFileDialog();
            this.openFileDialogJSON = new System.Windows.Forms.OpenFileDialog();
            this.backgroundWorkerParse = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerLoad = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerSend = new System.ComponentModel.BackgroundWorker();
            this.saveFileDialogJson = new System.Windows.Forms.SaveFileDialog();
            this.MainMenu.SuspendLayout();
            this.panel1.SuspendLayout();
            this.MainStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainMenu
            // 
            this.MainMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.deviceToolStripMenuItem,
            this.setupToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.MainMenu.Location = new System.Drawing.Point(0, 0);
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Size = new System.Drawing.Size(869, 24);
            this.MainMenu.TabIndex = 0;
            this.MainMenu.Text = "menuStrip1";
            this.MainMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MainMenu_ItemClicked);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.menuSave,
            this.menuExport,
            this.MenuItemExportJSON,
            this.MenuItemSendJSON,
            this.toolStripMenuItem2,
            this.menuClose,
            this.menuCloseAll,
            this.toolStripMenuItem5,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.loadToolStripMenuItem.Text = "Load";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // menuSave
            // 
            this.menuSave.Name = "menuSave";
            this.menuSave.Size = new System.Drawing.Size(139, 22);
            this.menuSave.Text = "Save";
            this.menuSave.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // menuExport
            // 
            this.menuExport.Name = "menuExport";
            this.menuExport.Size = new System.Drawing.Size(139, 22);
            this.menuExport.Text = "Export";
            this.menuExport.Click += new System.EventHandler(this.menuExport_Click);
            // 
            // MenuItemExportJSON
            // 
            this.MenuItemExportJSON.Name = "MenuItemExportJSON";
            this.MenuItemExportJSON.Size = new System.Drawing.Size(139, 22);
            this.MenuItemExportJSON.Text = "Export JSON";
            this.MenuItemExportJSON.Click += new System.EventHandler(this.MenuItemExportJSON_Click);
            // 
            // MenuItemSendJSON
            // 
            this.MenuItemSendJSON.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItemOpenJSON,
            this.MenuItemSendThisJSON});
            this.MenuItemSendJSON.Name = "MenuItemSendJSON";
            this.MenuItemSendJSON.Size = new System.Drawing.Size(139, 22);
            this.MenuItemSendJSON.Text = "Send JSON";
            // 
            // MenuItemOpenJSON
            // 
            this.MenuItemOpenJSON.Name = "MenuItemOpenJSON";
            this.MenuItemOpenJSON.Size = new System.Drawing.Size(155, 22);
            this.MenuItemOpenJSON.Text = "Open and Send";
            this.MenuItemOpenJSON.Click += new System.EventHandler(this.MenuItemOpenJSON_Click);
            // 
            // MenuItemSendThisJSON
            // 
            this.MenuItemSendThisJSON.Name = "MenuItemSendThisJSON";
            this.MenuItemSendThisJSON.Size = new System.Drawing.Size(155, 22);
            this.MenuItemSendThisJSON.Text = "Send This";
            this.MenuItemSendThisJSON.Click += new System.EventHandler(this.MenuItemSendThisJSON_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(136, 6);
            // 
            // menuClose
            // 
            this.menuClose.Name = "menuClose";
            this.menuClose.Size = new System.Drawing.Size(139, 22);
            this.menuClose.Text = "Close";
            this.menuClose.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // menuCloseAll
            // 
            this.menuCloseAll.Name = "menuCloseAll";
            this.menuCloseAll.Size = new System.Drawing.Size(139, 22);
            this.menuCloseAll.Text = "Close All";
            this.menuCloseAll.Click += new System.EventHandler(this.closeAllToolStripMenuItem_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(136, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // deviceToolStripMenuItem
            // 
            this.deviceToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.updateFirmwareMenu,
            this.attachGPSmenu,
            this.deviceMemoryEraseMenu,
            this.onlineControlToolStripMenuItem});
            this.deviceToolStripMenuItem.Name = "deviceToolStripMenuItem";
            this.deviceToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.deviceToolStripMenuItem.Text = "Device";
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.connectToolStripMenuItem.Text = "Connect";
            this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
            // 
            // updateFirmwareMenu
            // 
            this.updateFirmwareMenu.Name = "updateFirmwareMenu";
            this.updateFirmwareMenu.Size = new System.Drawing.Size(164, 22);
            this.updateFirmwareMenu.Text = "Update Firmware";
            this.updateFirmwareMenu.Click += new System.EventHandler(this.updateFirmwareToolStripMenuItem_Click);
            // 
            // attachGPSmenu
            // 
            this.attachGPSmenu.Name = "attachGPSmenu";
            this.attachGPSmenu.Size = new System.Drawing.Size(164, 22);
            this.attachGPSmenu.Text = "Attach GPS File";
            this.attachGPSmenu.Click += new System.EventHandler(this.attachGPSFileToolStripMenuItem_Click);
            // 
            // deviceMemoryEraseMenu
            // 
            this.deviceMemoryEraseMenu.Name = "deviceMemoryEraseMenu";
            this.deviceMemoryEraseMenu.Size = new System.Drawing.Size(164, 22);
            this.deviceMemoryEraseMenu.Text = "Memory Erase";
            this.deviceMemoryEraseMenu.Click += new System.EventHandler(this.deviceMemoryEraseToolStripMenuItem_Click);
            // 
            // onlineControlToolStripMenuItem
            // 
            this.onlineControlToolStripMenuItem.CheckOnClick = true;
            this.onlineControlToolStripMenuItem.Name = "onlineControlToolStripMenuItem";
            this.onlineControlToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.onlineControlToolStripMenuItem.Text = "Online Control";
            this.onlineControlToolStripMenuItem.Click += new System.EventHandler(this.onlineControlToolStripMenuItem_Click);
            // 
            // setupToolStripMenuItem
            // 
            this.setupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.updateSoftwareToolStripMenuItem,
            this.settingsToolStripMenuItem});
            this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
            this.setupToolStripMenuItem.Size = new System.Drawing.Size(49, 20);
            this.setupToolStripMenuItem.Text = "Setup";
            // 
            // updateSoftwareToolStripMenuItem
            // 
            this.updateSoftwareToolStripMenuItem.Enabled = false;
            this.updateSoftwareToolStripMenuItem.Name = "updateSoftwareToolStripMenuItem";
            this.updateSoftwareToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.updateSoftwareToolStripMenuItem.Text = "Update Software";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.registrationToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.onlineCommandsToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // registrationToolStripMenuItem
            // 
            this.registrationToolStripMenuItem.Name = "registrationToolStripMenuItem";
            this.registrationToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.registrationToolStripMenuItem.Text = "Registration";
            this.registrationToolStripMenuItem.Click += new System.EventHandler(this.registrationToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // onlineCommandsToolStripMenuItem
            // 
            this.onlineCommandsToolStripMenuItem.Name = "onlineCommandsToolStripMenuItem";
            this.onlineCommandsToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.onlineCommandsToolStripMenuItem.Text = "Online Commands";
            this.onlineCommandsToolStripMenuItem.Visible = false;
            this.onlineCommandsToolStripMenuItem.Click += new System.EventHandler(this.onlineCommandsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(149, 6);
            // 
            // DeviceStatus
            // 
            this.DeviceStatus.AutoSize = false;
            this.DeviceStatus.Name = "DeviceStatus";
            this.DeviceStatus.Size = new System.Drawing.Size(200, 17);
            this.DeviceStatus.Text = "Device";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 16);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.TabView);
            this.panel1.Location = new System.Drawing.Point(88, 27);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(781, 368);
            this.panel1.TabIndex = 2;
            // 
            // TabView
            // 
            this.TabView.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.TabView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabView.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.TabView.Location = new System.Drawing.Point(0, 0);
            this.TabView.Multiline = true;
            this.TabView.Name = "TabView";
            this.TabView.Padding = new System.Drawing.Point(0, 0);
            this.TabView.SelectedIndex = 0;
            this.TabView.Size = new System.Drawing.Size(779, 366);
            this.TabView.TabIndex = 0;
            this.TabView.SelectedIndexChanged += new System.EventHandler(this.TabView_SelectedIndexChanged);
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(7, 98);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(75, 53);
            this.buttonOpen.TabIndex = 4;
            this.buttonOpen.Text = "Open";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(7, 157);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 53);
            this.buttonSave.TabIndex = 5;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new System.Drawing.Point(7, 216);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new System.Drawing.Size(75, 53);
            this.buttonExport.TabIndex = 6;
            this.buttonExport.Text = "Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.menuExport_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // buttonDownload
            // 
            this.buttonDownload.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonDownload.Location = new System.Drawing.Point(7, 39);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(75, 53);
            this.buttonDownload.TabIndex = 3;
            this.buttonDownload.Text = "Download";
            this.buttonDownload.UseVisualStyleBackColor = true;
            this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
            // 
            // MainStatus
            // 
            this.MainStatus.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.MainStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StripDevice,
            this.StripVersion,
            this.StripMemory,
            this.StripStatus});
            this.MainStatus.Location = new System.Drawing.Point(0, 396);
            this.MainStatus.Name = "MainStatus";
            this.MainStatus.Size = new System.Drawing.Size(869, 24);
            this.MainStatus.SizingGrip = false;
            this.MainStatus.TabIndex = 1;
            this.MainStatus.Text = "statusStrip1";
            // 
            // StripDevice
            // 
            this.StripDevice.AutoSize = false;
            this.StripDevice.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.StripDevice.Name = "StripDevice";
            this.StripDevice.Size = new System.Drawing.Size(200, 19);
            this.StripDevice.Text = "Device: Not Connected";
            // 
            // StripVersion
            // 
            this.StripVersion.AutoSize = false;
            this.StripVersion.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.StripVersion.Name = "StripVersion";
            this.StripVersion.Size = new System.Drawing.Size(100, 19);
            this.StripVersion.Text = "Version";
            // 
            // StripMemory
            // 
            this.StripMemory.AutoSize = false;
            this.StripMemory.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.StripMemory.Name = "StripMemory";
            this.StripMemory.Size = new System.Drawing.Size(180, 19);
            this.StripMemory.Text = "Memory";
            // 
            // StripStatus
            // 
            this.StripStatus.AutoSize = false;
            this.StripStatus.Name = "StripStatus";
            this.StripStatus.Size = new System.Drawing.Size(200, 19);
            // 
            // OpenFirmware
            // 
            this.OpenFirmware.FileName = "firmware";
            this.OpenFirmware.Filter = "(*.bxn)|*.bxn";
            // 
            // saveFileDialogSpectrum
            // 
            this.saveFileDialogSpectrum.Filter = "Spectrum|*.spec";
            // 
            // openFileDialogSpectrum
            // 
            this.openFileDialogSpectrum.FileName = "data";
            this.openFileDialogSpectrum.Filter = "Spectrum|*.spec";
            // 
            // openFileDialogJSON
            // 
            this.openFileDialogJSON.Filter = "JSON|*.TXT";
            // 
            // backgroundWorkerParse
            // 
            this.backgroundWorkerParse.WorkerReportsProgress = true;
            this.backgroundWorkerParse.WorkerSupportsCancellation = true;
            this.backgroundWorkerParse.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerParse_DoWork);
            this.backgroundWorkerParse.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerParse_RunWorkerCompleted);
            // 
            // backgroundWorkerLoad
            // 
            this.backgroundWorkerLoad.WorkerReportsProgress = true;
            this.backgroundWorkerLoad.WorkerSupportsCancellation = true;
            this.backgroundWorkerLoad.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerLoad_DoWork);
            this.backgroundWorkerLoad.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerLoad_RunWorkerCompleted);
            // 
            // backgroundWorkerSend
            // 
            this.backgroundWorkerSend.WorkerSupportsCancellation = true;
            this.backgroundWorkerSend.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerSend_DoWork);
            this.backgroundWorkerSend.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerSend_RunWorkerCompleted);
            // 
            // saveFileDialogJson
            // 
            this.saveFileDialogJson.DefaultExt = "json";
            this.saveFileDialogJson.FileName = "New json file";
            this.saveFileDialogJson.Filter = "Json Files|*.json;*.JSON";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(869, 420);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.buttonDownload);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.MainStatus);
            this.Controls.Add(this.MainMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.MainMenu;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SpectraPen";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MainMenu.ResumeLayout(false);
            this.MainMenu.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.MainStatus.ResumeLayout(false);
            this.MainStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip MainMenu;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripStatusLabel DeviceStatus;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonDownload;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deviceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuSave;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateFirmwareMenu;
        private System.Windows.Forms.ToolStripMenuItem updateSoftwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.StatusStrip MainStatus;
        private System.Windows.Forms.ToolStripStatusLabel StripDevice;
        private System.Windows.Forms.ToolStripStatusLabel StripVersion;
        private System.Windows.Forms.OpenFileDialog OpenFirmware;
        private System.Windows.Forms.TabControl TabView;
        private System.Windows.Forms.SaveFileDialog saveFileDialogSpectrum;
        private System.Windows.Forms.OpenFileDialog openFileDialogSpectrum;
        private System.Windows.Forms.ToolStripMenuItem menuClose;
        private System.Windows.Forms.ToolStripMenuItem menuCloseAll;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem menuExport;
        private System.Windows.Forms.ToolStripMenuItem MenuItemExportJSON;
        private System.Windows.Forms.ToolStripMenuItem attachGPSmenu;
        private System.Windows.Forms.ToolStripMenuItem deviceMemoryEraseMenu;
        private System.Windows.Forms.ToolStripStatusLabel StripStatus;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem registrationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem MenuItemSendJSON;
        private System.Windows.Forms.ToolStripMenuItem MenuItemOpenJSON;
        private System.Windows.Forms.ToolStripMenuItem MenuItemSendThisJSON;
        private System.Windows.Forms.OpenFileDialog openFileDialogJSON;
        private System.Windows.Forms.ToolStripStatusLabel StripMemory;
        private System.ComponentModel.BackgroundWorker backgroundWorkerParse;
        private System.ComponentModel.BackgroundWorker backgroundWorkerLoad;
        private System.ComponentModel.BackgroundWorker backgroundWorkerSend;
        private System.Windows.Forms.ToolStripMenuItem onlineControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem onlineCommandsToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialogJson;
    }
}
