using System;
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
using Xunit;

namespace Tests
{
    public class OnlineControlTests
    {
        private static readonly string Xml = File.ReadAllText("online.xml");
        private readonly FakeIO io = new FakeIO();

        private static void WithUi(Action<Ui> test)
        {
            Ui.OnThread(() =>
            {
                using (var ui = new Ui())
                    test(ui);
            });
        }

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
                Assert.Equal(new[] { "Irradiance", "Photon flux density", "PAR", "Settings", "Calibration" },
                    tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.Equal(3, Ui.All(view).OfType<SingleUC>().Count());
                Assert.Equal(3, Ui.All(view).OfType<MeasureUC>().Count());
                Assert.Single(Ui.All(view).OfType<DateTimeUC>());
                Assert.Single(Ui.All(view).OfType<CalibrationUC>());
                Assert.Single(Ui.All(view).OfType<CheckBoxUC>());
                Assert.Equal(4, Ui.All(view).OfType<TrackBar>().Count());
                Assert.True(Ui.Find<CheckBox>(view, "led").Checked);
                Assert.Empty(ui.Dialogs);
            });
        }

        [Fact]
        public void SingleReadWaitsAndShowsThePARValue()
        {
            WithUi(ui =>
            {
                using (var form = Ui.Show(Build()))
                {
                    Ui.Click(Ui.All(form).OfType<Button>().First(b => b.Name == "PAR"));
                    var label = Ui.All(form).OfType<Label>().First(l => l.Name == "PAR");
                    Assert.True(Ui.Pump(() => label.Text != ""), "no PAR value");
                    float value = float.Parse(label.Text);
                    Assert.InRange(value, 10000, 50000);
                    Assert.Single(Ui.Find<MeasureUC>(form, "PAR").Chart.Series[0].Points);
                    Assert.Empty(ui.Dialogs);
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
                    ui.Answer = (dialog, text) =>
                    {
                        ((RepeatSetingsForm)dialog).checkBoxSettings.Checked = true;
                        Ui.Find<NumericUpDown>(dialog).Value = 100;
                        Ui.Click(Ui.Find<Button>(dialog, "buttonOK"));
                        return DialogResult.None;
                    };
                    Ui.Click(Ui.Find<Button>(form, "IrradianceSet"));
                    var count = Ui.Find<Label>(Ui.Find<MeasureUC>(form, "Irradiance"), "lblCount");
                    Assert.True(Ui.Pump(() => count.Text == "Number of series: 2"), "no repeat");
                    Assert.True(form.Enabled);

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
        public void CalibrationGetThenSetWritesTheConstants()
        {
            WithUi(ui =>
            {
                using (var form = Ui.Show(Build()))
                {
                    var calibration = Ui.Find<CalibrationUC>(form);
                    Ui.Click(Ui.Find<Button>(calibration, "Getbtn"));
                    var grid = Ui.Find<DataGridView>(calibration);
                    Assert.Equal(6, grid.ColumnCount);
                    Assert.Equal("1", grid.Rows[0].Cells[1].Value);
                    grid.Rows[0].Cells[1].Value = "2.5";
                    Ui.Click(Ui.Find<Button>(calibration, "Setbtn"));
                    Assert.Equal(new[] { "Constants set" }, ui.Dialogs);
                    Assert.Equal(2.5, io.SPC("RC5")[1]);
                }
            });
        }

        [Fact]
        public void SliderSetIsReadBackFromTheDevice()
        {
            WithUi(ui =>
            {
                var view = Build();
                var slider = Ui.Find<TrackBar>(view, "inttime");
                Assert.Equal(10, slider.Value);
                Ui.Find<TextBox>(slider.Parent).Text = "250";
                Assert.Equal(250, slider.Value);
                Assert.Equal(250u, io.SPC("RITG")[0]);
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
                    Ui.Click(Ui.Find<Button>(form, "Time synchronization"));
                    Assert.Equal(new[] { "Time set" }, ui.Dialogs);
                    Assert.Contains(Ui.All(form).OfType<Label>(), l => l.Name == "Time synchronizationDevice");
                }
            });
        }

        [Fact]
        public void CommandDescriptionListsTheCommandsOfTheXml()
        {
            var list = new CommandDescriptionUC(new OnlineXml(Xml));
            var commands = Ui.Find<DataGridView>(list).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value as string).ToList();
            foreach (var command in new[] { "RC1", "RC2", "RC3", "RC4", "RC5", "RC6", "RC8234", "RITS" })
                Assert.Contains(command, commands);
        }

        [Fact]
        public void ValidatorRejectsWrongRepliesAndErrors()
        {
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
