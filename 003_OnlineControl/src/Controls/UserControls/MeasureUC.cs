using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Microsoft.Win32;
using OnlineControl.Controls.FormControls;


namespace OnlineControl.Controls.UserControls
{
    public partial class MeasureUC : UserControl
    {

        #region Data

        #region Constants

        private const int SERIES_NUMBER_MIN = 1;
        private const int SERIES_NUMBER_MAX = 100;
        /// <summary>
        /// hh is the 12-hour clock and ff adds hundredths; the result is used as the series name
        /// and in the list.
        /// </summary>
        private const string TIME_FORMAT = "dd.MM.yyyy hh:mm:ss.ff";

        #endregion

        #region Private variable

        private string axisCommand;
        private bool isVector;
        private readonly string name;

        private char ListSeparator;

        private int NumberOfSeries;
        #endregion

        #region Collections

        private List<Series> AllSeries = new List<Series>();
        private List<UInt32> AllIntegrationTime = new List<UInt32>();
        private readonly List<double> constants = new List<double>();
        #endregion

        #region SaveFileDialog
        private readonly SaveFileDialog saveFileDialog = new SaveFileDialog
        {
            FileName = "new CSV File",
            Filter = "csv files (*.csv)|*.csv"
        };
        #endregion

        #endregion

        #region Property

        public System.Windows.Forms.DataVisualization.Charting.Chart Chart
        {
            get { return this.chart; }
        }
        #endregion

        #region Constructor
        protected MeasureUC()
        {
            InitializeComponent();
            Resize += Chart_Resize;
        }

        public MeasureUC(IOnlineView IView, char separator, string name)
            : this()
        {
            this.name = name;
            IView.Values += SetSingleValue;
            isVector = false;
            ListSeparator = separator;
            IView.ListSeparatorChanged += IView_ListSeparatorChanged;
            InitControls();
        }

        public MeasureUC(IOnlineView IView, double[] constants, string axisCommand, char separator, string name)
            : this()
        {
            this.name = name;
            // SetConstants is subscribed before SetVectorsValue, so when one event carries new
            // constants they are in place before any vector is converted.
            IView.Values += SetConstants;
            IView.Values += SetVectorsValue;
            this.constants.AddRange(constants);
            this.axisCommand = axisCommand;
            // Read before InitControls because the series limit feeds the NumericUpDown and the
            // default of 5.
            NumberOfSeries = ReadRegistry();
            ListSeparator = separator;
            IView.ListSeparatorChanged += IView_ListSeparatorChanged;
            isVector = true;
            InitControls();
        }

        #endregion

        #region Methods

        private void InitControls()
        {
            // Zero means no stored value, since ReadRegistry returns 0 when the key or value is
            // missing or unreadable.
            if (NumberOfSeries == 0)
            {
                NumberOfSeries = 5;
            }
            Dock = DockStyle.Fill;
            if (isVector)
            {
                AddListView();
            }
            AddNumUpDownAndLabel();
            GeneratePastelPalette();
            AddButton();
            AddLabel();
            AddChart();
        }

        private void AddChart()
        {
            // Removes the designer's default series and legend; live series are added later from
            // the incoming data.
            chart.ChartAreas.Clear();
            chart.Legends.Clear();
            chart.Series.Clear();
            chart.MouseClick += Chart_MouseClick;
            chart.MouseWheel += Chart_MouseWheel;
            chart.SelectionRangeChanged += Chart_SelectionRangeChanged;
        }
        /// <summary>
        /// Initiates ListView control
        /// </summary>
        private void AddListView()
        {
            listView.BorderStyle = BorderStyle.None;
            listView.CheckBoxes = true;
            listView.Font = new Font("Microsoft Sans Serif", 8.25F);
            listView.FullRowSelect = true;
            listView.Name = "listViewScope";
            listView.Columns.Add("SColor", 30, HorizontalAlignment.Left);
            listView.Columns.Add("SValue", 130, HorizontalAlignment.Left);
            listView.ItemCheck += listView_ItemCheck;
            this.listView.HeaderStyle = ColumnHeaderStyle.None;
            this.listView.TabIndex = 2;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = View.Details;
            this.listView.Scrollable = true;
        }
        /// <summary>
        /// Sets single measure value to series, which then shows in chart
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="command"></param>
        /// <param name="functionName"></param>
        /// <param name="value">new value</param>
        public void SetSingleValue(object sender, string command, string functionName, object[] value)
        {
            if (value != null)
            {
                if (functionName == this.Name)
                {
                    // The first reading creates one chart series plus a separate store series in
                    // AllSeries[0]; later readings append to both.
                    if (chart.Series.Count == 0)
                    {
                        var seriesTime = DateTime.Now.ToString(TIME_FORMAT);
                        var newAdded = chart.Series.Add(seriesTime);
                        newAdded.Name = seriesTime;
                        newAdded.ChartType = SeriesChartType.FastLine;
                        AllSeries.Add(new Series());
                    }
                    var i = chart.Series.Count - 1;
                    // Only the last 8 readings stay on the chart, with time-of-day labels;
                    // AllSeries[0] keeps every reading with a full date for export.
                    chart.Series[i].Points.AddXY(DateTime.Now.TimeOfDay.ToString("hh\\:mm\\:ss"), (float)value[1]);
                    AllSeries[0].Points.AddXY(DateTime.Now.ToString(CultureInfo.CurrentCulture.DateTimeFormat), (float)value[1]);
                    // value[0] carries the integration time and value[1] the reading. Both are
                    // unboxed, so they must arrive as UInt32 and float exactly, or the cast
                    // throws.
                    AllIntegrationTime.Add((UInt32)value[0]);
                    chart.ChartAreas[0].RecalculateAxesScale();

                    // Trims after adding, so the chart holds at most 8 points.
                    if (chart.Series[i].Points.Count > 8)
                    {
                        chart.Series[i].Points.RemoveAt(0);
                    }
                    lblCount.Text = @"Number of values: " + AllSeries[0].Points.Count;
                }
            }
        }
        /// <summary>
        /// Sets vector values or generates series from math calculation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="command"></param>
        /// <param name="functionName"></param>
        /// <param name="value">Vectors of values or merge vector and constants</param>
        public void SetVectorsValue(object sender, string command, string functionName, object[] value)
        {
            if (value != null)
            {
                if (functionName == this.Name)
                {
                    // value[1] must be a float array and value[0] a UInt32 integration time; a
                    // wrong type throws and is reported in the message box below.
                    var values = (float[])value[1];
                    try
                    {
                        //Adds series until amount of series is not higher than specified number of series.
                        if (chart.Series.Count < NumberOfSeries)
                        {
                            AddSeries(values, (UInt32)value[0]);
                        }
                        else
                        {
                            RefreshSeries(values, (UInt32)value[0]);
                        }
                    }
                    catch (Exception e)
                    {

                        MessageBox.Show(e.Message, @"Error");

                    }
                }
            }
        }
        /// <summary>
        /// Generates colors palette for colors of series
        /// </summary>
        private void GeneratePastelPalette()
        {
            chart.PaletteCustomColors = new[]
            {
                Color.Red,
                Color.Blue,
                Color.Green,
                Color.Goldenrod,
                Color.Brown,
                Color.Orange,
                Color.Moccasin,
                Color.Fuchsia,
                Color.Pink,
                Color.Teal,
                Color.GreenYellow,
                Color.Gray,
                Color.Turquoise,
                Color.Tan,
                Color.SlateBlue,
                Color.Peru,
                Color.LightSalmon,
                Color.MediumVioletRed,
                Color.DarkOliveGreen,
                Color.LightGray
            };
        }

        /// <summary>
        /// Takes color from palette by specified index, when index is higher than palette size it starts again from the beginning of the palette
        /// </summary>
        /// <param name="index">Series index</param>
        private void ApplyPaletteColors(int index)
        {
            var currentSeries = AllSeries.ElementAt(index);
            // With a limit of one series the single visible series is always drawn in the first
            // palette colour, whatever its index.
            if (NumberOfSeries == 1)
            {
                currentSeries.Color = chart.PaletteCustomColors[0];
                return;
            }
            if (index >= chart.PaletteCustomColors.Length)
            {
                // Wraps past the 20 palette colours, e.g. index 23 becomes 3 and takes the fourth
                // colour.
                index = index % chart.PaletteCustomColors.Length;
            }
            currentSeries.Color = chart.PaletteCustomColors[index];
        }
        /// <summary>
        /// Creates new series, adds it to AllSeries and then calls RefreshValues() to show only the last series.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="value"></param>
        private void RefreshSeries(float[] values, uint value)
        {
            Series newSeries;
            var currentTime = DateTime.Now.ToString(TIME_FORMAT);
            newSeries = chart.Series.Add(currentTime);
            newSeries.ChartType = SeriesChartType.FastLine;
            newSeries.IsVisibleInLegend = false;
            var arrayRound = WaveToArray(values.Length);
            for (var i = 0; i < values.Length; i++)
            {
                newSeries.Points.AddXY(Math.Round(arrayRound[i], 1), values[i]);
            }
            AllSeries.Add(newSeries);
            AllIntegrationTime.Add(value);
            RefreshValues();
            lblCount.Text = @"Number of series: " + AllSeries.Count;
        }
        /// <summary>
        /// Refresh series counting from the last
        /// </summary>
        private void RefreshValues()
        {
            // The chart and the list are rebuilt in the same order, so list item k always matches
            // chart series k. listView_ItemCheck relies on this.
            chart.Series.Clear();
            listView.Items.Clear();
            // Keeps only the newest NumberOfSeries entries on screen, e.g. 12 stored series with
            // NumberOfSeries 5 gives startIndex 7, so series 7 to 11 are shown. Fewer stored than
            // the limit shows them all from 0.
            var startIndex = AllSeries.Count >= NumberOfSeries ? AllSeries.Count - NumberOfSeries : 0;
            for (var i = startIndex; i < AllSeries.Count; i++)
            {
                chart.Series.Add(AllSeries[i]);
                // Colours use the absolute index in AllSeries, not the position on screen, so a
                // series keeps the same colour while older ones scroll out of view.
                ApplyPaletteColors(i);
                AddListViewItem(AllSeries[i].Color, AllSeries[i].Name);
            }
        }
        /// <summary>
        /// Adds item to ListView, where it contains series name and series colors, this helps user to better understanding while comparing series 
        /// </summary>
        /// <param name="col">Series color</param>
        /// <param name="spec">Series name</param>
        private void AddListViewItem(Color col, string spec)
        {
            var item = new ListViewItem { Checked = true, BackColor = col, Text = "" };
            var nameItem = new ListViewItem.ListViewSubItem
            {
                BackColor = Color.White,
                Text = spec
            };
            item.SubItems.Add(nameItem);
            item.UseItemStyleForSubItems = false;
            listView.Items.Add(item);
        }
        /// <summary>
        /// Adds new series to chart and sets color for each series.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="value"></param>
        private void AddSeries(float[] values, uint value)
        {
            Series newSeries;
            var currentTime = DateTime.Now.ToString(TIME_FORMAT);
            newSeries = chart.Series.Add(currentTime);
            AllSeries.Add(newSeries);
            ApplyPaletteColors(AllSeries.Count - 1);
            AllIntegrationTime.Add(value);
            newSeries.ChartType = SeriesChartType.FastLine;
            var arrayRound = WaveToArray(values.Length);
            for (var i = 0; i < values.Length; i++)
            {
                newSeries.Points.AddXY(Math.Round(arrayRound[i], 1), values[i]);
            }
            AddListViewItem(newSeries.Color, currentTime);
            lblCount.Text = @"Number of series: " + AllSeries.Count;
        }

        /// <summary>
        /// Converts index values to wavelength values, based on constants of wavelength equation.
        /// </summary>
        /// <param name="size">Size of array of values</param>
        /// <returns>Converted values array based on size</returns>
        public double[] WaveToArray(int size)
        {
            // One wavelength per sample position, indexed from 0, so the X values line up with the
            // incoming vector element by element.
            var array = new double[size];
            for (var i = 0; i < size; i++)
            {
                array[i] = Wavelength(i);
            }
            return array;
        }
        /// <summary>
        /// Wavelength equation, where constants are wavelength equation parameters that user setted
        /// </summary>
        /// <param name="index">Index of an array element</param> 
        /// <returns>Wavelength calculated value based on constants</returns>
        public double Wavelength(int index)
        {
            double value = 0;
            if (constants != null)
            {
                for (var i = 0; i < constants.Count; i++)
                {
                    // Evaluates the user polynomial c0 + c1*i + c2*i^2 + ... at the sample index.
                    // For example, constants {400, 0.5, 0.001} at index 10 give 400 + 5 + 0.1 =
                    // 405.1. With no constants every position maps to 0.
                    value += constants[i] * Math.Pow(index, i);
                }
            }
            return value;
        }
        /// <summary>
        /// Sets new values of constant fields based on wavelength equation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="command"></param>
        /// <param name="functionName"></param>
        /// <param name="value">New constants of wavelength equation</param>
        private void SetConstants(object sender, string command, string functionName, object[] value)
        {
            if (axisCommand == command)
            {
                if (value != null)
                {
                    // Values are converted into a temporary array first, so a bad cast throws
                    // before the existing constants are cleared.
                    var ax = new double[value.Length];
                    for (var i = 0; i < value.Length; i++)
                    {
                        ax[i] = (double)value[i];
                    }
                    // Replaces the whole set of constants, so the polynomial degree follows the
                    // number of values sent. Each value is unboxed and must be a double.
                    constants.Clear();
                    for (var i = 0; i < ax.Length; i++)
                    {
                        constants.Add(ax[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets up export and clear buttons
        /// </summary>
        private void AddButton()
        {
            btnExport.Text = @"Export";
            btnExport.Click += ButtonExportClick;
            btnClear.Text = @"Clear";
            btnClear.Click += ClearChart_Click;
        }
        /// <summary>
        /// Adds label, which shows amount of series or amount of values in chart
        /// </summary>
        private void AddLabel()
        {
            lblCount.Text = "";
            lblCount.AutoSize = true;
            lblPoint.Text = "";
            lblPoint.AutoSize = true;

        }
        /// <summary>
        /// Adds NumericUpDown and label, which allows user to choose maximum count of series. 
        /// </summary>
        private void AddNumUpDownAndLabel()
        {
            numUpDownSerCount.Font = new Font("Microsoft Sans Serif", 8.25F);
            // Set before ValueChanged is subscribed, so initial setup does not trigger
            // RefreshValues.
            numUpDownSerCount.Value = NumberOfSeries;
            numUpDownSerCount.ValueChanged += NumUpDownSeriesNumber_ValueChanged;
            numUpDownSerCount.Maximum = SERIES_NUMBER_MAX;
            numUpDownSerCount.Minimum = SERIES_NUMBER_MIN;
            lblNumeric.Text = @"Max series";
            lblNumeric.AutoSize = true;
            var tooltipText = $@"Set maximum amount of displayed scopes <{SERIES_NUMBER_MIN};{SERIES_NUMBER_MAX}>";
            var toolTip = new ToolTip { ShowAlways = true, ReshowDelay = 200 };
            toolTip.SetToolTip(numUpDownSerCount, tooltipText);
            toolTip.SetToolTip(lblNumeric, tooltipText);
        }

        #region Export Methods

        /// <summary>
        /// Writes content of Chart to .CSV file, where it contains control name,
        /// X axes, all series data and series integration time
        /// </summary>
        /// <param name="path">Path of selected .CSV file</param>
        private void WriteVector(string path)
        {
            using (var sw = new System.IO.StreamWriter(path))
            {
                sw.WriteLine(Name + ListSeparator);
                sw.Write("Integration time" + ListSeparator);
                // One integration time per series, in the same order as AllSeries, so the header
                // columns match the data columns below.
                for (var i = 0; i < AllSeries.Count; i++)
                {
                    sw.Write(AllIntegrationTime[i].ToString(CultureInfo.CurrentCulture.NumberFormat) + ListSeparator);
                }
                sw.WriteLine();
                sw.Write(chart.ChartAreas[0].AxisX.Title + ListSeparator);
                for (var i = 0; i < AllSeries.Count; i++)
                {
                    sw.Write(AllSeries[i].Name +
                             ListSeparator);
                }
                sw.Write(sw.NewLine);
                // Row count follows the first series; every row writes X once from the first
                // series, then the Y of each series as a column.
                for (var i = 0; i < AllSeries[0].Points.Count; i++)
                {
                    for (var j = 0; j < AllSeries.Count; j++)
                    {
                        if (j < 1)
                        {
                            sw.Write(AllSeries[j].Points[i].XValue.ToString(CultureInfo.CurrentCulture.NumberFormat) + ListSeparator);
                        }
                        sw.Write(AllSeries[j].Points[i].YValues[0].ToString(CultureInfo.CurrentCulture.NumberFormat) + ListSeparator);
                    }
                    sw.Write(sw.NewLine);
                }
            }
        }

        private int ReadRegistry()
        {
            try
            {
                int value;
                using (var rk = Registry.CurrentUser.CreateSubKey(@"Software\SOLRENEX\SpectraPen"))
                {
                    // The value is unboxed as int, so a missing value or one of another type
                    // throws and falls through to the catch, giving 0.
                    value = (int)rk.GetValue($@"{name}Series");
                }
                return value;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Failures are ignored, so a missing or read-only registry only means the limit is not
        /// remembered.
        /// </summary>
        private void WriteRegistry(int value)
        {
            try
            {
                using (var rk = Registry.CurrentUser.CreateSubKey(@"Software\SOLRENEX\SpectraPen"))
                {
                    rk.SetValue($@"{name}Series", value);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Writes content of Chart to .CSV file, when chart contains data only from one measure, data are saves as series name,
        /// X axes value, Y axes value and integration time
        /// </summary>
        /// <param name="path">Path of selected .CSV file</param>
        private void WriteSingle(string path)
        {
            using (var sw = new System.IO.StreamWriter(path))
            {
                sw.Write(Name + ListSeparator);
                // The store series name is empty here, as it is created with new Series().
                sw.WriteLine(AllSeries[0].Name + ListSeparator);
                sw.Write(chart.ChartAreas[0].AxisX.Title + ListSeparator +
                         chart.ChartAreas[0].AxisY.Title + ListSeparator +
                         @"Integration time" + ListSeparator);
                sw.Write(sw.NewLine);
                for (var i = 0; i < AllSeries[0].Points.Count; i++)
                {
                    // X is written from AxisLabel because single readings are added with a time
                    // string as X. Integration times are paired with points by index, as both grow
                    // one entry per reading.
                    sw.WriteLine(AllSeries[0].Points[i].AxisLabel + ListSeparator +
                                 AllSeries[0].Points[i].YValues[0].ToString(CultureInfo.CurrentCulture.NumberFormat) + ListSeparator +
                                 AllIntegrationTime[i].ToString(CultureInfo.CurrentCulture.NumberFormat) + ListSeparator);
                }
            }
        }
        #endregion

        #endregion

        #region GUI Event

        /// <summary>
        /// Positioning of button when control is resized
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_Resize(object sender, EventArgs e)
        {
            // Keeps both buttons 10 pixels above the bottom edge, with Clear placed 10 pixels to
            // the right of Export.
            btnExport.Location = new Point(10, Size.Height - (btnExport.Size.Height + 10));
            btnClear.Location = new Point(btnExport.Size.Width + 20, Size.Height - (btnClear.Size.Height + 10));
        }
        #region Buttons Click
        /// <summary>
        /// Exports chart data to a selected .CSV file, using WriteVector(path) for vector control or WriteSingle(path) otherwise.
        /// If chart is empty application shows message box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonExportClick(object sender, EventArgs e)
        {
            try
            {
                // Exports only when something is on the chart; write errors are shown in the
                // message box.
                if (chart.Series.Count > 0)
                {
                    var r = saveFileDialog.ShowDialog();
                    if (r != DialogResult.OK)
                    {
                        return;
                    }
                    var path = saveFileDialog.FileName;
                    if (isVector)
                    {
                        WriteVector(path);
                    }
                    else
                    {
                        WriteSingle(path);
                    }
                }
                else
                {
                    MessageBox.Show(@"Chart is empty.", @"Information");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, @"Error");
            }
        }
        /// <summary>
        /// Clears all chart series and lists. If UC is vector, also clears ListView
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearChart_Click(object sender, EventArgs e)
        {
            // Clears the store lists too, so export and the series count start again from empty.
            chart.Series.Clear();
            AllSeries.Clear();
            AllIntegrationTime.Clear();
            if (isVector)
            {
                listView.Items.Clear();
            }
            lblCount.Text = "";
            lblPoint.Text = "";
        }
        #endregion
        /// <summary>
        /// changes visibility of series
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // NewValue is used because Checked still holds the old state while ItemCheck is
            // raised.
            var visible = e.NewValue == CheckState.Checked;
            // e.Index is both the list row and the chart series position, as both are filled in
            // the same order.
            chart.Series[e.Index].Enabled = visible;
        }

        /// <summary>
        /// Reset zoom when mouse wheel is scrolled down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_MouseWheel(object sender, MouseEventArgs e)
        {
            // Only scrolling down resets zoom; scrolling up does nothing.
            if (e.Delta < 0)
            {
                try
                {
                    chart.ChartAreas["ChartArea1"].AxisX.ScaleView.ZoomReset();
                    chart.ChartAreas["ChartArea1"].AxisY.ScaleView.ZoomReset();
                }
                catch { }
            }
        }
        /// <summary>
        /// Chart zooming
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_SelectionRangeChanged(object sender, CursorEventArgs e)
        {
            var start = e.NewSelectionStart;
            var end = e.NewSelectionEnd;
            var posDeltaX = (e.Axis.ScaleView.ViewMaximum - e.Axis.ScaleView.ViewMinimum) / 50;
            // A drag narrower than one fiftieth of the visible range counts as a click and only
            // clears the selection. For a view of 0 to 500 that threshold is 10.
            if (Math.Abs(end - start) < posDeltaX)
            {
                e.ChartArea.CursorX.SetSelectionPosition(0, 0);
                e.ChartArea.CursorY.SetSelectionPosition(0, 0);
                return;
            }
            // The selection can be dragged either way, so the smaller end is always passed to Zoom
            // first.
            if (end > start)
            {
                e.Axis.ScaleView.Zoom(start, end);
            }
            else
            {
                e.Axis.ScaleView.Zoom(end, start);
            }
            switch (e.Axis.AxisName)
            {
                case AxisName.X:
                    {
                        // Clears the selection band after zooming so it is not drawn over the
                        // zoomed view.
                        e.ChartArea.CursorX.SelectionStart = e.ChartArea.CursorX.SelectionEnd = 0;
                        break;
                    }
                case AxisName.Y:
                    {
                        e.ChartArea.CursorY.SelectionStart = e.ChartArea.CursorY.SelectionEnd = 0;
                        break;
                    }
            }
        }

        /// <summary>
        /// Click event, which is showing selected point X and Y coordinates.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_MouseClick(object sender, MouseEventArgs e)
        {
            // Takes focus so the control receives mouse wheel events used for zoom reset.
            Focus();
            var chartArea = chart.ChartAreas["ChartArea1"];
            if (chart.Series.Count > 0)
            {
                try
                {
                    // Moves both cursors to the clicked pixel; the shown X and Y come from the
                    // cursor positions, rounded to the 0.001 cursor interval.
                    chartArea.CursorX.SetCursorPixelPosition(new Point(e.X, e.Y), true);
                    chartArea.CursorY.SetCursorPixelPosition(new Point(e.X, e.Y), true);
                }
                catch { }

                var x = chartArea.CursorX.Position;
                var y = chartArea.CursorY.Position;
                lblPoint.Visible = true;
                lblPoint.Text = @"X=" + x.ToString(CultureInfo.CurrentCulture.NumberFormat) + Environment.NewLine + @"Y=" + y.ToString(CultureInfo.CurrentCulture.NumberFormat);
            }
        }
        /// <summary>
        /// Everytime value changes, it refreshing series
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumUpDownSeriesNumber_ValueChanged(object sender, EventArgs e)
        {
            // Changing the limit rebuilds the display at once, showing more or fewer of the stored
            // series. A single-value chart keeps its one series and its separate store.
            NumberOfSeries = (int)numUpDownSerCount.Value;
            if (isVector)
            {
                RefreshValues();
            }

        }
        /// <summary>
        /// Changing list separator event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="separator"></param>
        private void IView_ListSeparatorChanged(object sender, char separator)
        {
            ListSeparator = separator;
        }
        /// <summary>
        /// Saves maximum count of series and disposes control
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The series limit is saved on every Dispose call so the next control with the same
            // name starts with it.
            WriteRegistry(NumberOfSeries);
            base.Dispose(disposing);

        }


        #endregion
    }
}
