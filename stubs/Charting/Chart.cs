// Stand-in for the chart control of System.Windows.Forms.DataVisualization (Mono's build of it
// throws NotImplementedException). It keeps series, points, areas and axes as the program sets
// them, draws every enabled series as a line over the range in view of each axis, and redraws
// on every change; a drag raises SelectionRangeChanged and a cursor shows the value under a pixel.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line, FastLine, Point, FastPoint }
    public enum DateTimeIntervalType { Auto, Number }
    public enum ChartColorPalette { None, BrightPastel }
    public enum AxisName { X, Y, X2, Y2 }
    public enum ScrollBarButtonType { ThumbTracker, SmallDecrement, SmallIncrement, LargeDecrement, LargeIncrement, ZoomReset }

    public class ChartNamedElement
    {
        public string Name { get; set; }

        /// <summary>
        /// The chart whose collection holds this element.
        /// </summary>
        internal Chart Chart { get; set; }
    }

    /// <summary>
    /// Elements by position or by name.
    /// </summary>
    public class NamedCollection<T> : Collection<T> where T : ChartNamedElement, new()
    {
        private readonly Chart chart;

        internal NamedCollection(Chart chart)
        {
            this.chart = chart;
        }

        public T this[string name] => this.First(e => e.Name == name);

        public T Add(string name)
        {
            var element = new T { Name = name };
            Add(element);
            return element;
        }

        public T FindByName(string name) => this.FirstOrDefault(e => e.Name == name);

        protected override void InsertItem(int index, T item)
        {
            item.Chart = chart;
            base.InsertItem(index, item);
            chart.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            chart.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            chart.Invalidate();
        }
    }

    public class Chart : Control, ISupportInitialize
    {
        public Chart()
        {
            ChartAreas = new NamedCollection<ChartArea>(this);
            Series = new NamedCollection<Series>(this);
            Legends = new NamedCollection<Legend>(this);
        }

        public NamedCollection<ChartArea> ChartAreas { get; }
        public NamedCollection<Series> Series { get; }
        public NamedCollection<Legend> Legends { get; }
        public ChartColorPalette Palette { get; set; }
        public Color[] PaletteCustomColors { get; set; } = new Color[0];

        public event EventHandler<CursorEventArgs> SelectionRangeChanged;
        /// <summary>
        /// Never raised in this stub, which draws no scroll bars; the library raises it when a
        /// button of an axis scroll bar is clicked.
        /// </summary>
        public event EventHandler<ScrollBarEventArgs> AxisScrollBarClicked;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void ResetAutoValues()
        {
            Invalidate();
        }

        internal IEnumerable<Series> Shown => Series.Where(s => s.Enabled && s.Points.Count > 0);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var area = ChartAreas.FirstOrDefault();
            if (area == null)
                return;
            Func<double, float> x = area.AxisX.ToPixel(), y = area.AxisY.ToPixel();
            // This stub draws only the first chart area and every series as a plain line, whatever
            // its ChartType or ChartArea, with no markers, legend, title or axis labels; the
            // library draws Point and FastPoint series as markers and draws legends, titles and
            // labels too.
            foreach (var series in Shown.Where(s => s.Points.Count > 1))
            {
                var line = series.Points.Select(p => new PointF(x(p.XValue), y(p.YValues[0]))).ToArray();
                // Palette and PaletteCustomColors are ignored here, so a series without a color
                // takes the control's ForeColor; the library gives such series colors from the
                // palette.
                using (var pen = new Pen(series.Color.IsEmpty ? ForeColor : series.Color))
                    e.Graphics.DrawLines(pen, line);
            }
            if (!double.IsNaN(area.CursorX.Position))
                e.Graphics.DrawLine(Pens.Gray, x(area.CursorX.Position), 0, x(area.CursorX.Position), Height);
            if (!double.IsNaN(area.CursorY.Position))
                e.Graphics.DrawLine(Pens.Gray, 0, y(area.CursorY.Position), Width, y(area.CursorY.Position));
        }

        private Point? dragStart;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
                dragStart = e.Location;
        }

        /// <summary>
        /// A drag raises SelectionRangeChanged for each cursor that allows selection, with the
        /// axis values under where it began and ended; a click without a drag raises nothing.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var start = dragStart;
            dragStart = null;
            var area = ChartAreas.FirstOrDefault();
            if (start == null || area == null || (Math.Abs(e.X - start.Value.X) < SystemInformation.DragSize.Width
                && Math.Abs(e.Y - start.Value.Y) < SystemInformation.DragSize.Height))
                return;
            var end = new Point(Math.Max(0, Math.Min(Width - 1, e.X)), Math.Max(0, Math.Min(Height - 1, e.Y)));
            // After a drag this stub only raises the event and leaves each cursor's SelectionStart
            // and SelectionEnd unchanged; the library also moves the cursor's selection to the
            // dragged range.
            foreach (var cursor in new[] { area.CursorX, area.CursorY }.Where(c => c.IsUserSelectionEnabled))
                SelectionRangeChanged?.Invoke(this, new CursorEventArgs
                {
                    ChartArea = area,
                    Axis = cursor.Axis,
                    NewSelectionStart = cursor.Axis.FromPixel(start.Value),
                    NewSelectionEnd = cursor.Axis.FromPixel(end)
                });
        }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea()
        {
            AxisX = new Axis(this, AxisName.X);
            AxisY = new Axis(this, AxisName.Y);
            CursorX = new Cursor(AxisX);
            CursorY = new Cursor(AxisY);
        }

        public Axis AxisX { get; }
        public Axis AxisY { get; }
        public Cursor CursorX { get; }
        public Cursor CursorY { get; }

        /// <summary>
        /// Does nothing in this stub, unlike the library, which recomputes the axis scales; here
        /// the range in view comes from the data again at every draw.
        /// </summary>
        public void RecalculateAxesScale()
        {
        }
    }

    public class Legend : ChartNamedElement
    {
    }

    public class Axis
    {
        private readonly ChartArea area;

        internal Axis(ChartArea area, AxisName name)
        {
            this.area = area;
            AxisName = name;
            ScaleView = new AxisScaleView(this);
        }

        public AxisName AxisName { get; }
        public string Title { get; set; } = string.Empty;
        public AxisScaleView ScaleView { get; }
        public LabelStyle LabelStyle { get; } = new LabelStyle();

        internal Chart Chart => area.Chart;

        /// <summary>
        /// The lowest and highest value of the shown series on this axis, widened by a half on
        /// each side when they are equal; 0 to 1 without data.
        /// </summary>
        internal double[] DataRange()
        {
            var values = (Chart?.Shown ?? new Series[0]).SelectMany(s => s.Points)
                .Select(p => AxisName == AxisName.X ? p.XValue : p.YValues[0]).ToList();
            if (values.Count == 0)
                return new double[] { 0, 1 };
            double min = values.Min(), max = values.Max();
            return min < max ? new[] { min, max } : new[] { min - 0.5, max + 0.5 };
        }

        /// <summary>
        /// Maps a value to a pixel over the range in view: left to right on X, bottom to top on Y.
        /// </summary>
        internal Func<double, float> ToPixel()
        {
            double min = ScaleView.ViewMinimum, max = ScaleView.ViewMaximum;
            return value => (float)(AxisName == AxisName.X ? (value - min) / (max - min) * Math.Max(1, Chart.Width - 1)
                : (1 - (value - min) / (max - min)) * Math.Max(1, Chart.Height - 1));
        }

        /// <summary>
        /// The value under a pixel, by the mapping of ToPixel.
        /// </summary>
        internal double FromPixel(PointF point)
        {
            double min = ScaleView.ViewMinimum, max = ScaleView.ViewMaximum;
            double share = AxisName == AxisName.X ? point.X / Math.Max(1, Chart.Width - 1) : 1 - point.Y / Math.Max(1, Chart.Height - 1);
            return min + share * (max - min);
        }
    }

    public class LabelStyle
    {
        public string Format { get; set; }
    }

    /// <summary>
    /// The range in view on an axis: the zoomed range, or the whole data range when not zoomed.
    /// </summary>
    public class AxisScaleView
    {
        private readonly Axis axis;
        private double[] zoomed;

        internal AxisScaleView(Axis axis)
        {
            this.axis = axis;
        }

        public bool Zoomable { get; set; }
        public double SmallScrollMinSize { get; set; }
        public double ViewMinimum => (zoomed ?? axis.DataRange())[0];
        public double ViewMaximum => (zoomed ?? axis.DataRange())[1];

        public void Zoom(double start, double end)
        {
            zoomed = new[] { start, end };
            axis.Chart?.Invalidate();
        }

        public void ZoomReset()
        {
            zoomed = null;
            axis.Chart?.Invalidate();
        }
    }

    public class Cursor
    {
        internal Cursor(Axis axis)
        {
            Axis = axis;
        }

        internal Axis Axis { get; }
        public DateTimeIntervalType IntervalType { get; set; }
        public double Interval { get; set; }
        public bool AutoScroll { get; set; }
        public bool IsUserSelectionEnabled { get; set; }
        public double SelectionStart { get; set; }
        public double SelectionEnd { get; set; }
        public double Position { get; set; } = double.NaN;

        public void SetSelectionPosition(double start, double end)
        {
            SelectionStart = start;
            SelectionEnd = end;
        }

        /// <summary>
        /// Puts the cursor on the value under the pixel, rounded to the interval when asked.
        /// </summary>
        public void SetCursorPixelPosition(PointF point, bool roundToBoundary)
        {
            double value = Axis.FromPixel(point);
            Position = roundToBoundary && Interval > 0 ? (double)(Math.Round((decimal)value / (decimal)Interval) * (decimal)Interval) : value;
            Axis.Chart.Invalidate();
        }
    }

    public class Series : ChartNamedElement
    {
        private bool enabled = true;

        public Series()
        {
            Points = new DataPointCollection(this);
        }

        public Series(string name) : this()
        {
            Name = name;
        }

        public DataPointCollection Points { get; }
        public SeriesChartType ChartType { get; set; }
        public string ChartArea { get; set; }
        public string Legend { get; set; }
        public Color Color { get; set; }

        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                Chart?.Invalidate();
            }
        }

        public bool IsVisibleInLegend { get; set; } = true;
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
        public string AxisLabel { get; set; } = string.Empty;
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        private readonly Series series;

        internal DataPointCollection(Series series)
        {
            this.series = series;
        }

        /// <summary>
        /// A number for x is its value; anything else becomes the point's label, with the point's
        /// position as its value.
        /// </summary>
        public int AddXY(object x, params object[] y)
        {
            var point = new DataPoint { YValues = y.Select(Convert.ToDouble).ToArray() };
            if (x is string label)
            {
                point.AxisLabel = label;
                point.XValue = Count + 1;
            }
            else
                point.XValue = Convert.ToDouble(x);
            Add(point);
            return Count - 1;
        }

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
            series.Chart?.Invalidate();
        }

        /// <summary>
        /// Labelled points keep their position as their value.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            for (int i = 0; i < Count; i++)
                if (this[i].AxisLabel != string.Empty)
                    this[i].XValue = i + 1;
            series.Chart?.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            series.Chart?.Invalidate();
        }
    }

    public class CursorEventArgs : EventArgs
    {
        public ChartArea ChartArea { get; set; }
        public Axis Axis { get; set; }
        public double NewSelectionStart { get; set; }
        public double NewSelectionEnd { get; set; }
    }

    public class ScrollBarEventArgs : EventArgs
    {
        public ScrollBarButtonType ButtonType { get; set; }
    }
}
