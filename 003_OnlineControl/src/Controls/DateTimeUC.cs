/*
 * Shows a device clock and the PC clock in two labels and lets the user copy the PC time to the
 * device. The constructor takes a name, a read command and a write command from the XML function
 * node, then builds the sync button and the two labels; building the device label reads the device
 * once. One one-second timer then advances both stored times locally and redraws the labels,
 * without rereading either clock. The button writes the PC time, reads it back and restarts both
 * lines from the read-back value. Failures are counted, and from the third one the device line
 * stops advancing.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using DeviceLib;
using log4net;
using static DeviceLib.Command;

namespace OnlineControl.Controls
{    
    public class DateTimeUC: UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public string getCommand { get; set; }
        public string setCommand { get; set; }
        public string type { get; set; }

        private IO _fio;
        private IOnlineView _view;
        private DeviceLib.Unit.XmlExtension _extension;

        private Timer dateTimeTimer;

        /// <summary>
        /// Running copies of the two clocks, each advanced by one second per tick; while one is
        /// null its label text is not updated.
        /// </summary>
        private DateTime? DeviceTime;
        private DateTime? PCTime;

        private Label lblPC;
        private Label lblDevice;
        /// <summary>
        /// Counts failed device reads, writes and ticks; only a successful sync sets it back to 0.
        /// </summary>
        private int _numberOfException;

        public DateTimeUC(IOnlineView view, IO fio, XmlNode functionNode, DeviceLib.Unit.XmlExtension extension)
        {
            _view = view;
            _fio = fio;
            _extension = extension;

            InitializeComponent();
            this.Name = _extension.GetName(functionNode);
            // Command index 0 reads the device clock and index 1 writes it; both are sent through
            // Command.SPC.
            getCommand = _extension.GetCommand(functionNode, 0);
            setCommand = _extension.GetCommand(functionNode, 1);
            type = _extension.GetType(functionNode);

            groupBoxTime.Text = Name;
            groupBoxTime.Location = Location;

            SetButton(functionNode);
            // The device label goes first; the offsets of 20 and 60 below the button height (23
            // from the designer) put it at 43 and the PC label at 83 below the group box top.
            SetLabel(functionNode, Syncbtn.Size.Height + 20, "Device", getCommand);
            SetLabel(functionNode, Syncbtn.Size.Height + 60, "PC", string.Empty);
        }


        private void SetButton(XmlNode functionNode)
        {
            Syncbtn.Name = _extension.GetName(functionNode);
            Syncbtn.Text = _extension.GetCaption(functionNode);
            Syncbtn.Location = new System.Drawing.Point(groupBoxTime.Location.X + 5, groupBoxTime.Location.Y + 15);

            Syncbtn.Click += new System.EventHandler(this.ButtonCommandClick);
        }
        private void SetLabel(XmlNode functionNode, int add, string machine, string command)
        {
            Label label = new FormControls.MyLabel(_view, _extension.GetType(functionNode));
            label.Name = _extension.GetName(functionNode) + machine;
            // The button-sized label only holds until UseDateTimeTimerTo turns AutoSize on, which
            // lets the label size itself to its two-line text.
            label.Size = Syncbtn.Size;
            label.Location = new System.Drawing.Point((groupBoxTime.Location.X + 5), groupBoxTime.Location.Y + add);
         
            label.Visible = true;

            if (machine == "Device")
            {
                try
                {
                    // The reply is expected to hold, in values[0], six ushorts in the order year,
                    // month, day, hour, minute, second, the same order ButtonCommandClick writes.
                    object[]values = Command.SPC(_fio, command, null, null);
                    _view.InvokeCheckValues(this, command, ValueID.dateTime, values, true);
                    ushort[] time = (ushort[])values[0];
                    var readTime = new DateTime(time[0], time[1], time[2], time[3], time[4], time[5]);

                    // The time is passed on as text because a non-empty string is what selects the
                    // device branch in UseDateTimeTimerTo, where it is parsed back.
                    UseDateTimeTimerTo(label, readTime.ToString());
                }
                catch (Exception exc)
                {
                    // On failure DeviceTime stays null, so the device line is never drawn. The
                    // failure counts toward the limit in CheckExceptions.
                    MessageBox.Show("Can't set time" + exc.Message, "Error");
                    _numberOfException++;
                    log.Error(exc);
            
                }
            }
            else UseDateTimeTimerTo(label, string.Empty);

            groupBoxTime.Controls.Add(label);
        }

        public void UseDateTimeTimerTo(Label label, string deviceTime)
        {
            label.AutoSize = true;
         
            // An empty deviceTime selects the PC branch and stamps the current PC time. The label
            // is kept in lblDevice or lblPC so each tick can rewrite it.
            if (deviceTime!=string.Empty)
            {
                DeviceTime = DateTime.Parse(deviceTime);
                lblDevice = label;
                label.Tag = "0";
            }
            else { PCTime = DateTime.Now;
                lblPC = label;
                label.Tag = "0";
            }

            // Both labels share one timer: the first call creates it and the second finds it
            // already set.
            if (dateTimeTimer==null)
            {
                SetTimer();
            }


        }
        private void SetTimer()
        {
            dateTimeTimer = new Timer();
            dateTimeTimer.Interval = 1000;
            dateTimeTimer.Tick += new EventHandler(this.DateTimeTimerTick);
            dateTimeTimer.Start();
         }
        private void DateTimeTimerTick(object sender, EventArgs e)
        {
            // Only the side effect of CheckExceptions matters here: from the third failure it
            // clears DeviceTime, so the device text stays at its last value while the PC line
            // keeps running.
            CheckExceptions();

            try
            {
                if (PCTime.HasValue)
                {
                    // The shown time is extrapolated by one second per tick rather than read again
                    // from the clock.
                    PCTime=  PCTime.Value.AddSeconds(1);
                    lblPC.Text = "PC time:" +PCTime.Value.ToString("HH:mm:ss")+ Environment.NewLine + PCTime.Value.ToString("MM.d.yyyy");
                }
                if (DeviceTime.HasValue)
                {
                    DeviceTime = DeviceTime.Value.AddSeconds(1);
                    lblDevice.Text = "Device time:" + DeviceTime.Value.ToString("HH:mm:ss") + Environment.NewLine + DeviceTime.Value.ToString("MM.d.yyyy");
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);
                MessageBox.Show("Don't set \n" + exc.Message);
                _numberOfException++;
            }
        }
        private void ButtonCommandClick(object sender, EventArgs e)
        {
            // The PC clock is read now, so the device gets the actual PC time.
            PCTime = DateTime.Now;
            // Same six-value layout the device reply uses: year, month, day, hour, minute, second.
            var values = new ushort[6];
            values[0] =Convert.ToUInt16(PCTime.Value.Year);
            values[1] =Convert.ToUInt16(PCTime.Value.Month);
            values[2] =Convert.ToUInt16(PCTime.Value.Day);
            values[3] =Convert.ToUInt16(PCTime.Value.Hour);
            values[4] =Convert.ToUInt16(PCTime.Value.Minute);
            values[5] =Convert.ToUInt16(PCTime.Value.Second);

            try
            {
                Command.SPC(_fio, setCommand, new object[] { values }, null);
                // Reading back after the write makes the display show what the device actually
                // holds.
                var vals = Command.SPC(_fio, getCommand, null, null);

                _view.InvokeCheckValues(this, getCommand, ValueID.dateTime, vals, true);
                ushort[] time = (ushort[])vals[0];
                var readTime = new DateTime(time[0], time[1], time[2], time[3], time[4], time[5]);

                DeviceTime = readTime;
                // Both lines restart from the device value, so they show the same time right after
                // a sync and then tick together.
                PCTime = readTime;
                MessageBox.Show("Time set");
                // A successful sync clears the failure count, and DeviceTime has just been set
                // again, so the device line resumes advancing.
                _numberOfException = 0;
            }
            catch (Exception exc)
            {
                log.Error(exc);
                MessageBox.Show("Can't set time" + exc.Message, "Error");
                _numberOfException++;
            }
        }
        private void DateTimeUC_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the group box 5 pixels narrower and shorter than the control.
            groupBoxTime.Size = new System.Drawing.Size(Size.Width - 5, Size.Height - 5);
        }
        private bool CheckExceptions()
        {
            // More than two means the third counted failure.
            if (_numberOfException>2)
            {
                DeviceTime = null;
                return false;
            }
            return true;
        }


        #region DesignerForm

        private System.ComponentModel.IContainer components = null;

        private Button Syncbtn;
        private GroupBox groupBoxTime;        

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The timer goes with the control, so no tick runs after disposal.
                dateTimeTimer?.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Syncbtn = new System.Windows.Forms.Button();
            this.groupBoxTime = new System.Windows.Forms.GroupBox();
            this.groupBoxTime.SuspendLayout();
            this.SuspendLayout();
            // 
            // Syncbtn
            // 
            this.Syncbtn.Location = new System.Drawing.Point(6, 19);
            this.Syncbtn.Name = "Syncbtn";
            this.Syncbtn.Size = new System.Drawing.Size(75, 23);
            this.Syncbtn.TabIndex = 0;
            this.Syncbtn.Text = "button1";
            this.Syncbtn.UseVisualStyleBackColor = true;
            // 
            // groupBoxTime
            // 
            this.groupBoxTime.Controls.Add(this.Syncbtn);
            this.groupBoxTime.Location = new System.Drawing.Point(3, 15);
            this.groupBoxTime.Name = "groupBoxTime";
            this.groupBoxTime.Size = new System.Drawing.Size(99, 70);
            this.groupBoxTime.TabIndex = 1;
            this.groupBoxTime.TabStop = false;
            this.groupBoxTime.Text = "Sync";
            // 
            // DateTimeUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxTime);
            this.Name = "DateTimeUC";
            this.Size = new System.Drawing.Size(166, 150);
            this.SizeChanged += new System.EventHandler(this.DateTimeUC_SizeChanged);
            this.groupBoxTime.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion Designner Form
    }
}
