/*
 * Runs one device command, named in an XML function node, and hands the result to the view; the
 * type "single" gets a value label and one handler, any other type a vector handler. Each read
 * runs Command.SPC on a background task, with StartProgress and StopProgress around it and
 * progress reports marshalled back to the UI thread. If the node has a timer entry, a settings
 * form sets up repeated reads: when the form hides it either starts the timer at the chosen
 * interval or stops it, and the Stop button does the same. Failures on the vector and timer paths
 * are counted, and from the third one the repeat is stopped. An optional checkbox sends a 1 or 0
 * byte through a second command.
 */
using DeviceLib;
using DeviceLib.Unit;
using log4net;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using static DeviceLib.Command;

namespace OnlineControl.Controls
{
    public class SingleUC : UserControl
    {
        #region Fields
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        private IOnlineView _view;
        private IO _fio;
        private XmlExtension _extension;

        //buttons
        private Button Singlebtn;
        private Button Setbtn;
        private Button stopbtn;

        /// <summary>
        /// Both stay null unless the node has a timer entry; SetTimerTo creates them together.
        /// </summary>
        private RepeatSetingsForm _settingForm;
        private Timer _valueTimer;

        private CheckBox checkBoxSave;
        /// <summary>
        /// Shared by vector clicks and timer ticks; single clicks neither raise nor reset it.
        /// </summary>
        private int _numberOfException;

        #endregion

        #region Properties

        public string command { get; private set; }
        public string type { get; private set; }

        /// <summary>
        /// Set by the Stop button so that a tick still awaiting its read leaves the timer stopped
        /// in its finally block.
        /// </summary>
        private bool BtnTimerStop;

        #endregion Properties



        public SingleUC(IOnlineView view, IO fio, XmlNode functionNode, XmlExtension extension)
        {
            _view = view;
            _fio = fio;
            this._extension = extension;

            InitializeComponent();
            this.Name = extension.GetName(functionNode);
            command = extension.GetCommand(functionNode, 0);
            type = extension.GetType(functionNode);

            groupBoxSingle.Text = Name;
            groupBoxSingle.Location = Location;

            SetButton(functionNode);
            SetCheckBox(functionNode);
            // Only the exact string "single" gets a label; every other type takes the vector path.
            if (type == "single")
            {
                SetLabel(functionNode);
            }
        }

        #region Set controls
        private void SetButton(XmlNode functionNode)
        {
            Singlebtn.Name = _extension.GetName(functionNode);
            Singlebtn.Text = _extension.GetCaption(functionNode);
            Singlebtn.Location = new System.Drawing.Point(groupBoxSingle.Location.X + 10, groupBoxSingle.Location.Y + 15);
            if (type == "single")
            {
                Singlebtn.Click += new System.EventHandler(this.ButtonSingleCommandClick);
            }
            else { Singlebtn.Click += new System.EventHandler(this.ButtonVectorCommandClick); }
            // A timer entry on the node is the only way to get the settings button, the timer and
            // the settings form.
            if (_extension.Timer(functionNode)!=null)
            {
                SetTimerTo();

                Setbtn.Visible = true;
                Setbtn.Name = _extension.GetName(functionNode) + "Set";
                Setbtn.Text = "...";
                Setbtn.Tag = _extension.GetName(functionNode);
                Setbtn.Location = new System.Drawing.Point(groupBoxSingle.Location.X + Singlebtn.Size.Width + 15, groupBoxSingle.Location.Y + 15);
                // One third of the main button's width: 75 / 3 = 25 pixels with the designer size.
                Setbtn.Size = new System.Drawing.Size(Singlebtn.Size.Width / 3, Singlebtn.Size.Height);
                Setbtn.Click += new System.EventHandler(this.ButtonSettingsClick);
            }
        }

        private void SetCheckBox(XmlNode functionNode)
        {
            if (_extension.SaveMeasure(functionNode)!=null)
            {
                checkBoxSave = new CheckBox();
                checkBoxSave.Checked = false;
                checkBoxSave.Size = new System.Drawing.Size(100, 20);
                checkBoxSave.Text = "Save measure";
                // The Tag holds the command that checkbox changes are sent with.
                checkBoxSave.Tag = _extension.SaveMeasure(functionNode);
                checkBoxSave.CheckedChanged += new EventHandler(this.checkBoxSave_CheckedChanged);

                groupBoxSingle.Controls.Add(checkBoxSave);

                // The single layout drops the box 40 pixels to clear the label placed 25 below the
                // button; the vector layout puts it right under the button, 23 pixels down.
                if (type == "single")
                {
                    checkBoxSave.Location = new System.Drawing.Point(Singlebtn.Location.X, Singlebtn.Location.Y + 40);
                }
                else { checkBoxSave.Location = new System.Drawing.Point(Singlebtn.Location.X, Singlebtn.Location.Y + Singlebtn.Size.Height); }
                checkBoxSave.Visible = true;
            }
        }

        private void SetLabel(XmlNode functionNode)
        {
            Label label = new FormControls.MyLabel(_view, _extension.GetType(functionNode));
            label.Name = _extension.GetName(functionNode);
            label.Size = Singlebtn.Size;
            label.Location = new System.Drawing.Point((Singlebtn.Location.X), Singlebtn.Location.Y + 25);
            label.Visible = true;
            groupBoxSingle.Controls.Add(label);
        }

        #endregion Set up controls

        #region Events
        //button click single
        private async void ButtonSingleCommandClick(object sender, EventArgs e)
        {
            try
            {
                //progress bar start
                StartProgress();

                // CALL ASINC FUNC
                object[] values = await UseCommandAsync();

                if (values != null)
                {
                    // The reply carries an Error in values[0] when the command failed; its Throw
                    // is called and nothing is passed to the view. Otherwise values[1] is checked
                    // and the whole array is forwarded.
                    if (values[0] is Error)
                    {
                        ((Error)values[0]).Throw();
                        return;
                    }
                    // The single path passes false as the last argument, while the vector and
                    // timer vector paths pass true.
                    _view.InvokeCheckValues(this, command, ValueID.none, new object[] { values[1]}, false);
                    _view.InvokeValues(this, null, Name, values);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("Can't read value \n" + exc.Message, "Error");
                log.Error(exc);

            }
            finally
            {
                StopProgress();
            }
        }
        private Task<object[]> UseCommandAsync()
        {
            // Command.SPC runs on a thread-pool thread so the UI stays responsive; Progress is
            // therefore called off the UI thread.
            return Task.Factory.StartNew<object[]>(() =>
                Command.SPC(_fio, command, null, Progress));
        }

        //button click vector
        private async void ButtonVectorCommandClick(object sender, EventArgs e)
        {
            // From the third counted failure a click only stops the repeat and resets the count,
            // so the following click reads again.
            if (!CheckExceptions()){return;}

            try
            {
                //progress bar start
                StartProgress();

                // CALL ASINC FUNC
                object[] values = await UseCommandAsync();

                if (values != null)
                {
                    if (values[0] is Error)
                    {
                        ((Error)values[0]).Throw();
                        return;
                    }
                    _view.InvokeCheckValues(this, command, ValueID.none, new object[] {values[1]}, true);
                    _view.InvokeValues(this, null, Name, values);
                    _numberOfException = 0;
                }
                return;
            }
            catch (Exception exc)
            {
                _numberOfException++;
                log.Error(exc);
                MessageBox.Show("Can't read values \n" + exc.Message, "Error");
            }
            finally
            {
                StopProgress();
            }
        }

        //button click setting
        private void ButtonSettingsClick(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            // The Tag was set to the function name in SetButton and becomes the form's button
            // text.
            _settingForm.ButtonText = btn.Tag.ToString();

            // Modal; when the form hides, its Hiding event runs WhenSettingsFormHide, which starts
            // or stops the repeat.
            _settingForm.ShowDialog(this);
        }


        //button click timer
        private async void ValueTimerTick(object sender, EventArgs e)
        {
            if (!CheckExceptions()){return;}
           
            try
            {
                // Cleared at the start of each tick so that only a Stop pressed during this read
                // keeps the timer off.
                BtnTimerStop = false;
                // The timer is stopped for the length of the read so a slow read never overlaps
                // the next tick. The interval is counted from the end of each read, failed or not.
                _valueTimer.Stop();
                StartProgress();

                object[] values = await UseCommandAsync();

                if (values[0] is Error)
                {
                    ((Error)values[0]).Throw();
                }
                else if (type == "single")
                {
                    _view.InvokeCheckValues(this, command, ValueID.none, new object[] { values[1]}, false);
                    _view.InvokeValues(this, null, Name, values);
                }
                else 
                {
                    _view.InvokeCheckValues(this, command, ValueID.none, new object[] { values[1]}, true);
                    _view.InvokeValues(this, null, Name, values);
                }

                // The count is cleared only after a read that reached the view without an error.
                _numberOfException = 0;
            }
            catch (Exception exc)
            {
                _numberOfException++;
                log.Error(exc);
                MessageBox.Show("Can't read value \n" + exc.Message, "Error");

            }
            finally
            {
                // Restarting here, after the read, keeps ticks from overlapping unless Stop was
                // pressed meanwhile.
                if (!BtnTimerStop)
                {
                    _valueTimer.Start();
                }
                StopProgress();
            }
        }
        #endregion Events

        public void SetTimerTo()
        {
            // The timer is created without an interval and not started; WhenSettingsFormHide sets
            // the interval and starts it.
            _valueTimer = new Timer();
            _valueTimer.Tick += new EventHandler(ValueTimerTick);

            _settingForm = new RepeatSetingsForm();
            _settingForm.StartPosition = FormStartPosition.CenterParent;
            _settingForm.Hiding += new SettingsHideEventArgs(WhenSettingsFormHide);
        }
        private void WhenSettingsFormHide()
        {
            // Use means repeat on: the single button is disabled and the Stop button is shown
            // until the repeat ends.
            if (_settingForm.Use)
            {
                Singlebtn.Enabled = false;
                stopbtn.Visible = true;

                if (groupBoxSingle.Controls.Contains(checkBoxSave))
                {
                    // Stop sits under the checkbox if there is one; otherwise it sits two button
                    // heights (46 pixels) below the button top for single, to clear the label, or
                    // one height (23) for vector.
                    stopbtn.Location = new System.Drawing.Point(Singlebtn.Location.X, checkBoxSave.Size.Height + checkBoxSave.Location.Y);
                }
                else if (type == "single")
                {
                    stopbtn.Location = new System.Drawing.Point(Singlebtn.Location.X, 2 * Singlebtn.Size.Height + Singlebtn.Location.Y);
                }
                else { stopbtn.Location = new System.Drawing.Point(Singlebtn.Location.X, Singlebtn.Size.Height + Singlebtn.Location.Y); }


                _valueTimer.Stop();
                // Stopping before changing the interval and starting again makes the new interval
                // count from now.
                _valueTimer.Interval = Convert.ToInt32(_settingForm.Milliseconds);
                _valueTimer.Start();
            }
            else
            {
                _valueTimer.Stop();
                stopbtn.Visible = false;
                Singlebtn.Enabled = true;
            }
        }
        private void stopbtn_Click(object sender, EventArgs e)
        {
            _settingForm.checkBoxSettings.Checked = false;
            WhenSettingsFormHide();
            // Set after the hide logic has stopped the timer, so a read already in flight does not
            // start it again in its finally block.
            BtnTimerStop = true;
        }
        private void Stop()
        {
            // Without a timer entry there is no repeat to stop.
            if (_settingForm == null) { return; }
            _settingForm.checkBoxSettings.Checked = false;
            WhenSettingsFormHide();
        }
        /// <summary>
        /// The check fails once more than two failures have been counted (three or more). It stops
        /// the repeat by unchecking the settings box and rerunning the hide logic, and counts
        /// afresh, so the next read is tried again.
        /// </summary>
        private bool CheckExceptions()
        {
            if (_numberOfException>2)
            {
                Stop();
                _numberOfException = 0;
                return false;
            }
            return true;
        }

        private void SingleUC_SizeChanged(object sender, EventArgs e)
        {
            // The group box stays 5 pixels inside the control and the bar 30 pixels narrower than
            // it.
            groupBoxSingle.Size = new System.Drawing.Size(Size.Width-5,Size.Height-5);
            progressBar.Width = Width - 30;
            if (groupBoxSingle.Controls.Contains(checkBoxSave))
            {
                // The bar sits one Stop button height under where Stop would be, e.g. for single
                // without checkbox 23 + 2 × 23 = 69 pixels below the button top.
                progressBar.Location = new System.Drawing.Point(Singlebtn.Location.X, checkBoxSave.Size.Height + checkBoxSave.Location.Y+ stopbtn.Height);
            }
            else if (type == "single")
            {
                progressBar.Location = new System.Drawing.Point(Singlebtn.Location.X, stopbtn.Height + 2 * Singlebtn.Size.Height + Singlebtn.Location.Y);
            }
            else { progressBar.Location = new System.Drawing.Point(Singlebtn.Location.X, stopbtn.Height+Singlebtn.Size.Height + Singlebtn.Location.Y); }
        }
        private void checkBoxSave_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                CheckBox cb = (CheckBox)sender;
                // Sends byte 1 when checked and 0 when unchecked; on failure the box keeps its new
                // state and the error is only logged and shown.
                Command.SPC(_fio, cb.Tag.ToString(), new object[] { (byte)(cb.Checked ? 1 : 0) }, null);
            }
            catch (Exception exc)
            {
                log.Error(exc);
                MessageBox.Show(exc.Message);
            }
        }
        private void Progress(int percent)
        {
            // Called from the worker thread, so it reruns itself through Invoke on the UI thread,
            // which blocks the worker until the bar is updated.
            if (progressBar.Parent.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate { Progress(percent); });
                return;
            }

            progressBar.Value = percent;

            // Forces an immediate repaint so the bar moves while the UI thread waits on the read.
            this.Update();
        }
        private void StartProgress()
        {
            // Every read handler calls this and StopProgress in its try and finally, so the button
            // and the view are re-enabled even after a failure.
            Singlebtn.Enabled = false;
            progressBar.Value = 0;
            progressBar.Visible = true;
            try
            {
                // A failure here is logged and shown but does not stop the read.
                _view.SetEnabled(false);
            }
            catch (Exception exc)
            {
                log.Error(exc);
                MessageBox.Show(exc.Message, "Error");
            }
        }
        private void StopProgress()
        {
            // A running repeat keeps the button disabled, as WhenSettingsFormHide set it.
            Singlebtn.Enabled = _settingForm == null || !_settingForm.Use;
            try
            {
                _view.SetEnabled(true);
            }
            catch (Exception exc)
            {
                log.Error(exc);
                MessageBox.Show(exc.Message, "Error");
            }
            progressBar.Visible = false;
        }
        #region Designer start up

        private System.ComponentModel.IContainer components = null;
      
        private GroupBox groupBoxSingle;
        private ProgressBar progressBar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                _valueTimer?.Dispose();
                // The timer and settings form are created only by SetTimerTo, so either may be
                // null here.
                _settingForm?.Dispose();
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
            this.Singlebtn = new System.Windows.Forms.Button();
            this.Setbtn = new System.Windows.Forms.Button();
            this.stopbtn = new System.Windows.Forms.Button();
            this.groupBoxSingle = new System.Windows.Forms.GroupBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.groupBoxSingle.SuspendLayout();
            this.SuspendLayout();
            // 
            // Singlebtn
            // 
            this.Singlebtn.Location = new System.Drawing.Point(15, 19);
            this.Singlebtn.Name = "Singlebtn";
            this.Singlebtn.Size = new System.Drawing.Size(75, 23);
            this.Singlebtn.TabIndex = 0;
            this.Singlebtn.Text = "button1";
            this.Singlebtn.UseVisualStyleBackColor = true;
            // 
            // Setbtn
            // 
            this.Setbtn.Location = new System.Drawing.Point(96, 19);
            this.Setbtn.Name = "Setbtn";
            this.Setbtn.Size = new System.Drawing.Size(49, 23);
            this.Setbtn.TabIndex = 2;
            this.Setbtn.Text = "button1";
            this.Setbtn.UseVisualStyleBackColor = true;
            this.Setbtn.Visible = false;
            // 
            // stopbtn
            // 
            this.stopbtn.Location = new System.Drawing.Point(85, 71);
            this.stopbtn.Name = "stopbtn";
            this.stopbtn.Size = new System.Drawing.Size(75, 23);
            this.stopbtn.TabIndex = 3;
            this.stopbtn.Text = "Stop";
            this.stopbtn.UseVisualStyleBackColor = true;
            this.stopbtn.Visible = false;
            this.stopbtn.Click += new System.EventHandler(this.stopbtn_Click);
            // 
            // groupBoxSingle
            // 
            this.groupBoxSingle.Controls.Add(this.Singlebtn);
            this.groupBoxSingle.Controls.Add(this.stopbtn);
            this.groupBoxSingle.Controls.Add(this.Setbtn);
            this.groupBoxSingle.Location = new System.Drawing.Point(3, 3);
            this.groupBoxSingle.Name = "groupBoxSingle";
            this.groupBoxSingle.Size = new System.Drawing.Size(200, 144);
            this.groupBoxSingle.TabIndex = 4;
            this.groupBoxSingle.TabStop = false;
            this.groupBoxSingle.Text = "groupBox1";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(3, 109);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(163, 23);
            this.progressBar.TabIndex = 5;
            this.progressBar.Visible = false;
            // 
            // SingleUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.groupBoxSingle);
            this.Name = "SingleUC";
            this.Size = new System.Drawing.Size(166, 150);
            this.SizeChanged += new System.EventHandler(this.SingleUC_SizeChanged);
            this.groupBoxSingle.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion Designner Form
    }
}
