/*
 * Chart control that draws spectra as series, colours each one from a fixed twenty-colour palette
 * by its index, and finds a series again through the SpectrumData it carries, which requires every
 * series to be a SpectrumSeries. Enabling or removing a series rescans the Y values of the enabled
 * series and resets the automatic axis values only when the overall range has changed. The mouse
 * handlers focus the control on entry, turn on range selection on click, zoom to a dragged range
 * and reset zoom on a negative wheel delta. Each of these also switches the Y label format between
 * its zoomed and reset forms. All axis work assumes a chart area named ChartArea1.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SpectraPen.Unit.DataV2;
namespace SpectraPen.CustomControls
{
    public class SpectrumChart : Chart
    {
        /// <summary>
        /// Also set as the chart's custom palette, and AddSeries picks from it by index modulo its
        /// length.
        /// </summary>
        public readonly Color[] MyPalette = new Color[20]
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
        /// <summary>
        /// Overall range found by the last RecalculateAxis; both start at 0.0, so the first scan
        /// that finds any other range resets the axes.
        /// </summary>
        private double lastSeriesMax;
        private double lastSeriesMin;

        public SpectrumChart()
        {
            this.InitChart();
            this.AxisScrollBarClicked += new EventHandler<ScrollBarEventArgs>(this.SpectrumChart_AxisScrollBarClicked);
        }

        /// <summary>
        /// The colour depends on the index passed in, not on how many series exist, so the same
        /// index always gets the same colour; for example index 21 gives 21 % 20 = 1, which is
        /// Blue.
        /// </summary>
        public void AddSeries(Series series, int index)
        {
            series.Color = this.MyPalette[index % this.MyPalette.Length];
            this.Series.Add(series);
        }

        public void SetSeriesEnabled(SpectrumData spec, bool visible)
        {
            int seriesIndex = this.GetSeriesIndex(spec);
            // A spectrum with no series leaves the chart and its axes unchanged.
            if (seriesIndex == -1)
                return;
            this.Series[seriesIndex].Enabled = visible;
            this.RecalculateAxis();
        }

        public void RemoveSeries(SpectrumData spec)
        {
            int seriesIndex = this.GetSeriesIndex(spec);
            if (seriesIndex == -1)
                return;
            this.Series.RemoveAt(seriesIndex);
            this.RecalculateAxis();
        }

        /// <summary>
        /// Async void, so callers cannot await it.
        /// </summary>
        public async void RecalculateAxis()
        {
            // Starting from the extremes lets any enabled point replace them; with no enabled
            // series or no points, min stays double.MaxValue and max stays double.MinValue, and
            // that pair is still compared and stored.
            double newSeriesMin = double.MaxValue;
            double newSeriesMax = double.MinValue;
            // The min and max scan runs on the calling thread, the one that changes the series, so
            // it never reads them half changed.
            for (int index = 0; index < this.Series.Count; ++index)
            {
                if (this.Series[index].Enabled)
                {
                    double minValue = this.GetMinValue(index);
                    double maxValue = this.GetMaxValue(index);
                    if (minValue < newSeriesMin)
                        newSeriesMin = minValue;
                    if (maxValue > newSeriesMax)
                        newSeriesMax = maxValue;
                }
            }
            // Resetting only on a changed range keeps the current axis settings when a toggle
            // leaves the overall range as it was; for example, hiding a series whose values lie
            // inside the other series' range changes nothing here.
            if (this.lastSeriesMin == newSeriesMin && this.lastSeriesMax == newSeriesMax)
                return;
            this.ResetAutoValues();
            this.lastSeriesMin = newSeriesMin;
            this.lastSeriesMax = newSeriesMax;
        }

        /// <summary>
        /// Every Y value of every point is scanned, so a point with several values counts with its
        /// smallest one; an empty series returns double.MaxValue. GetMaxValue mirrors this,
        /// starting from double.MinValue.
        /// </summary>
        public double GetMinValue(int seriesIndex)
        {
            double min = double.MaxValue;
            for (int index = 0; index < this.Series[seriesIndex].Points.Count; ++index)
            {
                double value = this.Series[seriesIndex].Points[index].YValues.Min<double>();
                if (min > value)
                    min = value;
            }
            return min;
        }

        public double GetMaxValue(int seriesIndex)
        {
            double max = double.MinValue;
            for (int index = 0; index < this.Series[seriesIndex].Points.Count; ++index)
            {
                double value = this.Series[seriesIndex].Points[index].YValues.Max<double>();
                if (max < value)
                    max = value;
            }
            return max;
        }

        /// <summary>
        /// Each series is cast to SpectrumSeries, so any other series type in the chart throws
        /// here; the result is the first series whose Spectrum equals spec by ==, or -1 when none
        /// does.
        /// </summary>
        public int GetSeriesIndex(SpectrumData spec)
        {
            int seriesIndex = -1;
            for (int index = 0; index < this.Series.Count; ++index)
            {
                SpectrumSeries series = (SpectrumSeries)this.Series[index];
                if (series.Spectrum == spec)
                {
                    seriesIndex = index;
                    break;
                }
            }
            return seriesIndex;
        }

        private void SpectrumChart_MouseWheel(object sender, MouseEventArgs e)
        {
            // Only a negative wheel delta resets the zoom on both axes; a positive delta is
            // ignored.
            if (e.Delta >= 0)
                return;
            this.ChartAreas["ChartArea1"].AxisX.ScaleView.ZoomReset();
            this.ChartAreas["ChartArea1"].AxisY.ScaleView.ZoomReset();
            this.UpdateYAxis(true);
        }

        private void InitChart()
        {
            this.InitPalette();
            this.SelectionRangeChanged += new EventHandler<CursorEventArgs>(this.SpectrumChart_SelectionRangeChanged);
            this.MouseEnter += new EventHandler(this.SpectrumChart_MouseEnter);
            this.MouseClick += new MouseEventHandler(this.SpectrumChart_MouseClick);
            this.MouseWheel += new MouseEventHandler(this.SpectrumChart_MouseWheel);
        }

        private void InitPalette()
        {
            // With the palette set to None the chart falls back on PaletteCustomColors, the same
            // colours that AddSeries assigns.
            this.Palette = ChartColorPalette.None;
            this.PaletteCustomColors = this.MyPalette;
        }

        private void SpectrumChart_AxisScrollBarClicked(object sender, ScrollBarEventArgs e)
        {
            // Only the scrollbar's zoom-reset button restores the shorter Y label format; the
            // other scrollbar buttons keep the current one.
            if (e.ButtonType != ScrollBarButtonType.ZoomReset)
                return;
            this.UpdateYAxis(true);
        }

        private void SpectrumChart_SelectionRangeChanged(object sender, CursorEventArgs e)
        {
            double newSelectionStart = e.NewSelectionStart;
            double newSelectionEnd = e.NewSelectionEnd;
            // A selection narrower than one fiftieth of the visible range counts as a click; with
            // a view from 400 to 900 the limit is 10, so a narrower drag clears the selection
            // instead of zooming.
            double minSelection = (e.Axis.ScaleView.ViewMaximum - e.Axis.ScaleView.ViewMinimum) / 50.0;
            if (Math.Abs(newSelectionEnd - newSelectionStart) < minSelection)
            {
                e.ChartArea.CursorX.SetSelectionPosition(0.0, 0.0);
                e.ChartArea.CursorY.SetSelectionPosition(0.0, 0.0);
            }
            else
            {
                // A drag can run in either direction, so the two ends are put in order before
                // zooming.
                if (newSelectionEnd > newSelectionStart)
                    e.Axis.ScaleView.Zoom(newSelectionStart, newSelectionEnd);
                else
                    e.Axis.ScaleView.Zoom(newSelectionEnd, newSelectionStart);
                // Only the cursor of the zoomed axis has its selection cleared, which removes the
                // highlighted band once the zoom is applied.
                if (e.Axis.AxisName == AxisName.X)
                    e.ChartArea.CursorX.SelectionStart = e.ChartArea.CursorX.SelectionEnd = 0.0;
                if (e.Axis.AxisName == AxisName.Y)
                    e.ChartArea.CursorY.SelectionStart = e.ChartArea.CursorY.SelectionEnd = 0.0;
                this.UpdateYAxis();
            }
        }

        private void UpdateYAxis(bool zoomReset = false)
        {
            // Zoomed views show four fixed decimals, while a reset view shows up to four decimals
            // with trailing zeros dropped.
            this.ChartAreas["ChartArea1"].AxisY.LabelStyle.Format = zoomReset ? "0.####" : "0.0000";
        }

        private void SpectrumChart_MouseClick(object sender, MouseEventArgs e)
        {
            // Every click reapplies the selection settings before placing both cursors at the
            // click point.
            this.SetScrolling(e.Delta);
            this.ShowCursorPosition(e);
        }

        private void SetScrolling(int delta)
        {
            // The axes' own zooming is switched off and user selection is switched on for both
            // cursors, so a dragged range reaches SpectrumChart_SelectionRangeChanged, which does
            // the zooming itself.
            this.ChartAreas["ChartArea1"].AxisX.ScaleView.Zoomable = false;
            this.ChartAreas["ChartArea1"].AxisY.ScaleView.Zoomable = false;
            this.ChartAreas["ChartArea1"].AxisX.ScaleView.SmallScrollMinSize = 0.0;
            this.ChartAreas["ChartArea1"].AxisX.LabelStyle.Format = "0.####";
            this.ChartAreas["ChartArea1"].AxisY.ScaleView.SmallScrollMinSize = 0.0;
            this.ChartAreas["ChartArea1"].CursorX.AutoScroll = true;
            this.ChartAreas["ChartArea1"].CursorY.AutoScroll = true;
            this.ChartAreas["ChartArea1"].CursorX.IsUserSelectionEnabled = true;
            this.ChartAreas["ChartArea1"].CursorY.IsUserSelectionEnabled = true;
        }

        private void ShowCursorPosition(MouseEventArgs e)
        {
            ChartArea chartArea = this.ChartAreas["ChartArea1"];
            // Passing true moves a click that lies outside the plotted area to that area's edge.
            chartArea.CursorX.SetCursorPixelPosition(new Point(e.X, e.Y), true);
            chartArea.CursorY.SetCursorPixelPosition(new Point(e.X, e.Y), true);
        }

        private void SpectrumChart_MouseEnter(object sender, EventArgs e)
        {
            // Taking focus on entry lets the control receive mouse wheel events, since those go to
            // the focused control.
            this.Focus();
        }
    }
}
