// Stand-in for the chart control of System.Windows.Forms.DataVisualization (Mono's build of it
// throws NotImplementedException). It keeps series, points, areas and axes as the program sets
// them and draws every enabled series as a line scaled to the control; no more.
using System;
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
    }

    /// <summary>
    /// Elements by position or by name.
    /// </summary>
    public class NamedCollection<T> : Collection<T> where T : ChartNamedElement, new()
    {
        public T this[string name] => this.First(e => e.Name == name);

        public T Add(string name)
        {
            var element = new T { Name = name };
            Add(element);
            return element;
        }

        public T FindByName(string name) => this.FirstOrDefault(e => e.Name == name);
    }

    public class Chart : Control, ISupportInitialize
    {
        public NamedCollection<ChartArea> ChartAreas { get; } = new NamedCollection<ChartArea>();
        public NamedCollection<Series> Series { get; } = new NamedCollection<Series>();
        public NamedCollection<Legend> Legends { get; } = new NamedCollection<Legend>();
        public ChartColorPalette Palette { get; set; }
        public Color[] PaletteCustomColors { get; set; } = new Color[0];

        public event EventHandler<CursorEventArgs> SelectionRangeChanged;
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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var shown = Series.Where(s => s.Enabled && s.Points.Count > 1).ToList();
            if (shown.Count == 0)
                return;
            var points = shown.SelectMany(s => s.Points).ToList();
            double minX = points.Min(p => p.XValue), maxX = points.Max(p => p.XValue);
            double minY = points.Min(p => p.YValues[0]), maxY = points.Max(p => p.YValues[0]);
            foreach (var series in shown)
            {
                var line = series.Points.Select((p, i) => new PointF(
                    (float)(maxX > minX ? (p.XValue - minX) / (maxX - minX) : (double)i / series.Points.Count) * (Width - 1),
                    (float)(maxY > minY ? 1 - (p.YValues[0] - minY) / (maxY - minY) : 0.5) * (Height - 1))).ToArray();
                using (var pen = new Pen(series.Color.IsEmpty ? ForeColor : series.Color))
                    e.Graphics.DrawLines(pen, line);
            }
        }
    }

    public class ChartArea : ChartNamedElement
    {
        public Axis AxisX { get; } = new Axis(AxisName.X);
        public Axis AxisY { get; } = new Axis(AxisName.Y);
        public Cursor CursorX { get; } = new Cursor();
        public Cursor CursorY { get; } = new Cursor();

        public void RecalculateAxesScale()
        {
        }
    }

    public class Legend : ChartNamedElement
    {
    }

    public class Axis
    {
        public Axis(AxisName name)
        {
            AxisName = name;
        }

        public AxisName AxisName { get; }
        public string Title { get; set; } = string.Empty;
        public AxisScaleView ScaleView { get; } = new AxisScaleView();
        public LabelStyle LabelStyle { get; } = new LabelStyle();
    }

    public class LabelStyle
    {
        public string Format { get; set; }
    }

    public class AxisScaleView
    {
        public bool Zoomable { get; set; }
        public double SmallScrollMinSize { get; set; }
        public double ViewMinimum { get; private set; } = double.NaN;
        public double ViewMaximum { get; private set; } = double.NaN;

        public void Zoom(double start, double end)
        {
            ViewMinimum = start;
            ViewMaximum = end;
        }

        public void ZoomReset()
        {
            ViewMinimum = ViewMaximum = double.NaN;
        }
    }

    public class Cursor
    {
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

        public void SetCursorPixelPosition(PointF point, bool roundToBoundary)
        {
        }
    }

    public class Series : ChartNamedElement
    {
        public Series()
        {
        }

        public Series(string name)
        {
            Name = name;
        }

        public DataPointCollection Points { get; } = new DataPointCollection();
        public SeriesChartType ChartType { get; set; }
        public string ChartArea { get; set; }
        public string Legend { get; set; }
        public Color Color { get; set; }
        public bool Enabled { get; set; } = true;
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
