/*
 * Tests the online device view that is built from online.xml and talks to an emulated device. Each
 * UI test runs on the shared window thread through WithUi, builds an OnlineView over the DeviceIO,
 * and clicks controls by reflection. It then pumps messages until the device's reply shows up, and
 * checks the tabs, charts, labels, the dialogs answered and the commands sent. Dialogs are
 * answered by Ui's timer, and Answer can fill in a form before it closes. The last three tests
 * check the XML model, the command list and the reply validator without showing any window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using DeviceLib;
using DeviceLib.Unit;
using OnlineControl;
using OnlineControl.Controls;
using OnlineControl.Controls.UserControls;
using OnlineControl.XmlParsing;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class OnlineControlTests
    {
        /// <summary>
        /// Read once for the whole class from the working directory, so online.xml must sit beside
        /// the test binaries.
        /// </summary>
        private static readonly string Xml = File.ReadAllText("online.xml");
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own device, and
        /// its Silent flag and Sent list start empty.
        /// </summary>
        private readonly DeviceIO io = new DeviceIO();

        /// <summary>
        /// The emulated device, which keeps the commands sent to it and can be made not to answer.
        /// </summary>
        private class DeviceIO : FakeIO
        {
            /// <summary>
            /// While set, every read returns 0 bytes without reaching the emulated device, which
            /// drives the failed-read tests.
            /// </summary>
            public bool Silent;
            /// <summary>
            /// Every buffer written is kept in order, so a test can pick the last command with a
            /// given prefix.
            /// </summary>
            public readonly List<byte[]> Sent = new List<byte[]>();

            /// <summary>
            /// When silent, the base device is never read from.
            /// </summary>
            public override int Read(int len, byte[] data) => Silent ? 0 : base.Read(len, data);

            /// <summary>
            /// The buffer is recorded before it is passed on, so it is in Sent even if the base
            /// write fails.
            /// </summary>
            public override int Write(int len, byte[] data)
            {
                Sent.Add(data);
                return base.Write(len, data);
            }
        }

        /// <summary>
        /// The Ui is created on the window thread, so its timer ticks in that thread's message
        /// loop. It is disposed after the test, which stops it from answering later dialogs.
        /// </summary>
        private static void WithUi(Action<Ui> test)
        {
            Ui.OnThread(() =>
            {
                using (var ui = new Ui())
                    test(ui);
            });
        }

        /// <summary>
        /// Each call builds a new view over the same io, so the commands sent by several views all
        /// end up in one Sent list.
        /// </summary>
        private OnlineView Build()
        {
            return new OnlineView(io).Build(new XmlExtension(Xml), ';');
        }

        [Fact]
        public void BuildMakesTheTabsAndControlsOfTheDeviceXml()
        {
            WithUi(ui =>
            {
                var view = Build();
                var tabs = Ui.All(view).OfType<TabControl>().First();
                // The tab captions must appear in this order.
                Assert.Equal(new[] { "Irradiance", "Photon flux density", "PAR", "Settings", "Calibration" },
                    tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.Equal(3, Ui.All(view).OfType<SingleUC>().Count());
                Assert.Equal(3, Ui.All(view).OfType<MeasureUC>().Count());
                Assert.Single(Ui.All(view).OfType<DateTimeUC>());
                Assert.Single(Ui.All(view).OfType<CalibrationUC>());
                Assert.Single(Ui.All(view).OfType<CheckBoxUC>());
                Assert.Equal(4, Ui.All(view).OfType<TrackBar>().Count());
                // The led box must start checked.
                Assert.True(Ui.Find<CheckBox>(view, "led").Checked);
                // A later resize builds no second set of boxes.
                Ui.Find<CheckBoxUC>(view).Width += 50;
                Assert.Single(Ui.All(view).OfType<CheckBox>(), c => c.Name == "led");
                // No dialog means nothing reported an error while the view was built.
                Assert.Empty(ui.Dialogs);
            });
        }

        [Fact]
        public void SingleReadWaitsAndShowsThePARValue()
        {
            WithUi(ui =>
            {
                // Show puts the view in a form and pumps once, so the controls have handles before
                // they are clicked.
                using (var form = Ui.Show(Build()))
                {
                    // The click only starts the read; the label is filled once the reply arrives,
                    // and Pump waits up to its 30 s default.
                    Ui.Click(Ui.All(form).OfType<Button>().First(b => b.Name == "PAR"));
                    var label = Ui.All(form).OfType<Label>().First(l => l.Name == "PAR");
                    Assert.True(Ui.Pump(() => label.Text != ""), "no PAR value");
                    float value = float.Parse(label.Text);
                    Assert.InRange(value, 10000, 50000);
                    var measure = Ui.Find<MeasureUC>(form, "PAR");
                    // One read adds one point.
                    Assert.Single(measure.Chart.Series[0].Points);
                    Assert.Empty(ui.Dialogs);

                    // A new series limit leaves the single-value chart and its store apart.
                    Ui.Find<NumericUpDown>(measure).Value = 3;
                    ((OnlineView)form.Controls[0]).InvokeValues(null, null, "PAR", new object[] { 100u, 20000f });
                    Assert.Equal(2, measure.Chart.Series[0].Points.Count);
                    Assert.Equal("Number of values: 2", Ui.Find<Label>(measure, "lblCount").Text);
                }
            });
        }

        [Fact]
        public void VectorReadPutsAScopeOnTheChart()
        {
            WithUi(ui =>
            {
                using (var form = Ui.Show(Build()))
                {
                    // This read returns a whole vector, which appears as one series of 256 points.
                    Ui.Click(Ui.All(form).OfType<Button>().First(b => b.Name == "Irradiance"));
                    var chart = Ui.Find<MeasureUC>(form, "Irradiance").Chart;
                    Assert.True(Ui.Pump(() => chart.Series.Count == 1), "no scope series");
                    Assert.Equal(256, chart.Series[0].Points.Count);

                    // A click in the middle of the chart shows the values there.
                    typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, chart.Width / 2, chart.Height / 2, 0) });
                    var shown = Ui.Find<Label>(form, "lblPoint").Text.Split('\n').Select(line => double.Parse(line.Trim().Substring(2))).ToArray();
                    var x = chart.Series[0].Points.Select(p => p.XValue).ToList();
                    var y = chart.Series[0].Points.Select(p => p.YValues[0]).ToList();
                    Assert.Equal((x.Min() + x.Max()) / 2, shown[0], (x.Max() - x.Min()) / 100);
                    Assert.Equal((y.Min() + y.Max()) / 2, shown[1], (y.Max() - y.Min()) / 100);
                    Assert.Empty(ui.Dialogs);
                }
            });
        }

        [Fact]
        public void RepeatSettingsOKRepeatsUntilStop()
        {
            WithUi(ui =>
            {
                using (var form = Ui.Show(Build()))
                {
                    // The answer ticks the settings box, sets the number to 100 and clicks OK. It
                    // returns None, so the form's own OK handler sets the dialog result.
                    ui.Answer = (dialog, text) =>
                    {
                        ((RepeatSetingsForm)dialog).checkBoxSettings.Checked = true;
                        Ui.Find<NumericUpDown>(dialog).Value = 100;
                        Ui.Click(Ui.Find<Button>(dialog, "buttonOK"));
                        return DialogResult.None;
                    };
                    Ui.Click(Ui.Find<Button>(form, "IrradianceSet"));
                    var count = Ui.Find<Label>(Ui.Find<MeasureUC>(form, "Irradiance"), "lblCount");
                    // The label reaching "Number of series: 2" shows that a second series followed
                    // without another click. The form also stays enabled while the repeat runs.
                    Assert.True(Ui.Pump(() => count.Text == "Number of series: 2"), "no repeat");
                    Assert.True(form.Enabled);

                    // After Stop, the first 500 ms lets a read already in progress finish. The
                    // count is then taken, and 500 ms more must leave it unchanged. Stop is hidden
                    // again, and the only dialog was the repeat settings.
                    var stop = Ui.Find<Button>(form, "stopbtn");
                    Ui.Click(stop);
                    Ui.Pump(() => false, 500);
                    string stopped = count.Text;
                    Ui.Pump(() => false, 500);
                    Assert.Equal(stopped, count.Text);
                    Assert.False(stop.Visible);
                    Assert.Equal(new[] { "Repeat settings" }, ui.Dialogs);
                }
            });
        }

        [Fact]
        public void FailedReadsEndTheRepeatAfterThreeAndTheButtonReadsAgain()
        {
            WithUi(ui =>
            {
                using (var form = Ui.Show(Build()))
                {
                    // Every other dialog, such as an error box, gets OK, so failure messages close
                    // and the repeat can go on failing.
                    ui.Answer = (dialog, text) =>
                    {
                        if (!(dialog is RepeatSetingsForm))
                            return DialogResult.OK;
                        ((RepeatSetingsForm)dialog).checkBoxSettings.Checked = true;
                        Ui.Find<NumericUpDown>(dialog).Value = 100;
                        Ui.Click(Ui.Find<Button>(dialog, "buttonOK"));
                        return DialogResult.None;
                    };
                    io.Silent = true;
                    Ui.Click(Ui.Find<Button>(form, "IrradianceSet"));
                    var stop = Ui.Find<Button>(form, "stopbtn");
                    // With every read failing, the repeat must end by itself within 5 s, hiding
                    // Stop after exactly three "Can't read value" dialogs.
                    Assert.True(Ui.Pump(() => !stop.Visible, 5000), "the repeat went on");
                    Assert.Equal(3, ui.Dialogs.Count(d => d.StartsWith("Can't read value")));
                    io.Silent = false;
                }

                // Without a repeat, a read after three failures is tried again.
                using (var form = Ui.Show(new OnlineView(io).Build(new XmlExtension(Xml.Replace(" timer=\"\"", "")), ';')))
                {
                    ui.Dialogs.Clear();
                    io.Silent = true;
                    var button = Ui.All(form).OfType<Button>().First(b => b.Name == "Irradiance");
                    // Each click must add exactly one dialog: after click i the count must be i.
                    for (int i = 1; i <= 3; i++)
                    {
                        Ui.Click(button);
                        Assert.True(Ui.Pump(() => ui.Dialogs.Count == i, 5000));
                    }
                    io.Silent = false;
                    var chart = Ui.Find<MeasureUC>(form, "Irradiance").Chart;
                    // At most two more clicks, each waited on for up to 2 s, stopping as soon as
                    // the series appears. After that, a single series and no dialog beyond the
                    // three failures are expected.
                    for (int i = 0; i < 2 && chart.Series.Count == 0; i++)
                    {
                        Ui.Click(button);
                        Ui.Pump(() => chart.Series.Count == 1, 2000);
                    }
                    Assert.Single(chart.Series);
                    Assert.Equal(3, ui.Dialogs.Count);
                }
            });
        }

        [Fact]
        public void CalibrationGetThenSetWritesTheConstants()
        {
            WithUi(ui =>
            {
                using (var form = Ui.Show(Build()))
                {
                    var calibration = Ui.Find<CalibrationUC>(form);
                    // Get fills a grid of 6 columns, whose first row's cell 1 reads "1" as a
                    // string. After the cell is set to "2.5" and Set is clicked, reading RC5 back
                    // from the device must give 2.5 at index 1.
                    Ui.Click(Ui.Find<Button>(calibration, "Getbtn"));
                    var grid = Ui.Find<DataGridView>(calibration);
                    Assert.Equal(6, grid.ColumnCount);
                    Assert.Equal("1", grid.Rows[0].Cells[1].Value);
                    grid.Rows[0].Cells[1].Value = "2.5";
                    Ui.Click(Ui.Find<Button>(calibration, "Setbtn"));
                    Assert.Equal(new[] { "Constants set" }, ui.Dialogs);
                    Assert.Equal(2.5, io.SPC("RC5")[1]);

                    // An Admin value that a user sets for himself grants no rights.
                    using (var key = Registry.CurrentUser.CreateSubKey(@"Software\SOLRENEX\SpectraPen"))
                    {
                        key.SetValue("Admin", "1");
                        try
                        {
                            Assert.False(OnlineView.isAdmin());
                        }
                        finally
                        {
                            key.DeleteValue("Admin");
                        }
                    }
                }
            });
        }

        [Fact]
        public void SliderSetIsReadBackFromTheDevice()
        {
            WithUi(ui =>
            {
                var view = Build();
                // Built without a form. The slider starts at 10, read from the device. Typing 250
                // moves the slider and writes it, and RITG then reads 250 back. 99999999999 is
                // beyond the int range, and the slider stays at 250.
                var slider = Ui.Find<TrackBar>(view, "inttime");
                Assert.Equal(10, slider.Value);
                Ui.Find<TextBox>(slider.Parent).Text = "250";
                Assert.Equal(250, slider.Value);
                Assert.Equal(250u, io.SPC("RITG")[0]);
                Ui.Find<TextBox>(slider.Parent).Text = "99999999999";
                Assert.Equal(250, slider.Value);
                // A slider under a Set button has no command of its own: typing only moves it.
                var start = Ui.Find<TrackBar>(view, "start");
                Ui.Find<TextBox>(start.Parent).Text = "10";
                Assert.Equal(10, start.Value);
                Assert.Empty(ui.Dialogs);
            });
        }

        [Fact]
        public void ClockSyncSetsAndReadsBackTheDeviceTime()
        {
            WithUi(ui =>
            {
                using (var form = Ui.Show(Build()))
                {
                    System.Threading.Thread.Sleep(2000);
                    Ui.Click(Ui.Find<Button>(form, "Time synchronization"));
                    Assert.Equal(new[] { "Time set" }, ui.Dialogs);
                    // The device gets the PC's clock as it is at the click.
                    byte[] set = io.Sent.Last(d => d[0] == 'R' && d[1] == 'C' && d[2] == '4');
                    var t = Enumerable.Range(0, 6).Select(i => (int)BitConverter.ToUInt16(set, 8 + 2 * i)).ToArray();
                    Assert.InRange((DateTime.Now - new DateTime(t[0], t[1], t[2], t[3], t[4], t[5])).TotalSeconds, 0, 1.5);
                    Assert.Contains(Ui.All(form).OfType<Label>(), l => l.Name == "Time synchronizationDevice");
                }
            });
        }

        [Fact]
        public void CommandDescriptionListsTheCommandsOfTheXml()
        {
            // No window thread is needed here, and column 1 of the grid holds the command names.
            var list = new CommandDescriptionUC(new OnlineXml(Xml));
            var commands = Ui.Find<DataGridView>(list).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value as string).ToList();
            foreach (var command in new[] { "RC1", "RC2", "RC3", "RC4", "RC5", "RC6", "RC8234", "RITS" })
                Assert.Contains(command, commands);

            // Each page lists only its own child pages.
            var nested = new OnlineXml("<online width='1' height='1'><tabpage caption='A'><tabpage caption='B'><tabpage caption='C'/></tabpage></tabpage></online>");
            Assert.Equal("B", nested.TabPages.Single().TabPages.Single().Caption);
            Assert.Equal("C", nested.TabPages[0].TabPages[0].TabPages.Single().Caption);

            // A single command is the get command.
            var slider = new TrackBarXml("<trackBarParam name='a' caption='a' min='0' max='9' dataType='3'><command>RITG</command></trackBarParam>");
            Assert.Equal(new[] { "RITG", "" }, new[] { slider.GetCommand, slider.SetCommand });

            // The constants are read with a dot in a culture that writes a comma.
            var culture = CultureInfo.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(324.57, new OnlineXml(Xml).TabPages[0].Graphs[0].Pages[0].AxisX.Constants[0], 6);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ValidatorRejectsWrongRepliesAndErrors()
        {
            // The first two checks must pass: a ushort[6] reply for RC3 as dateTime, and a float
            // reply for RC1. The rest must throw a plain Exception, because Assert.Throws wants
            // that exact type. The failing cases are RC3 answered with float[6] (with RC3 in the
            // message), RC9234, RC2 answered with a uint while the flag is true, RC2 with an empty
            // reply, and the FakeIO reply to the command XX.
            new RespondValidator("RC3", Command.ValueID.dateTime).Check(new object[] { new ushort[6] }, true);
            new RespondValidator("RC1", Command.ValueID.none).Check(new object[] { 1.5f }, false);
            Assert.Contains("RC3", Assert.Throws<Exception>(() =>
                new RespondValidator("RC3", Command.ValueID.dateTime).Check(new object[] { new float[6] }, true)).Message);
            Assert.Throws<Exception>(() => new RespondValidator("RC9234", Command.ValueID.UINT16).Check(new object[] { 5u }, false));
            Assert.Throws<Exception>(() => new RespondValidator("RC2", Command.ValueID.none).Check(new object[] { 5u }, true));
            Assert.Throws<Exception>(() => new RespondValidator("RC2", Command.ValueID.none).Check(new object[0], false));
            Assert.Throws<Exception>(() => new RespondValidator("XX", Command.ValueID.none).Check(Command.SPC(new FakeIO(), "XX"), false));
        }
    }
}
