/*
 * Turns a RawDataV2 into tab pages. SetData rebuilds everything through one AddKind call per
 * spectrum kind; each call creates a Kind with its chart, legend and grid and adds formula results
 * to the shared ComputedData. Rename, CheckVisibleTab, ExportToFile and SeriesOf all work from
 * that kinds list and computed. LoadFromFile and AddGPS both end in SetData, so new or changed
 * data always replaces every page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using DeviceLib;
using DeviceLib.Unit.GPS;
using SpectraPen.CustomControls;
using SpectraPen.Data;
using SpectraPen.Data.ExportClasses;
using SpectraPen.Unit.Data.DataTables;
using SpectraPen.Unit.Data.ExportClasses;
using SpectraPen.Unit.Data.Numerix;
using SpectraPen.Unit.DataV2;

namespace SpectraPen.Form
{
    /// <summary>
    /// Shows one RawDataV2: a tab per kind of spectrum that has data (Scope, Transmittance,
    /// Absorbance, Irradiance, Photon Flux Density), each with a chart, a legend whose check boxes
    /// show and hide spectra, and a table with the values of the kind's formulas.
    /// </summary>
    public class SpectrumView : UserControl
    {
        /// <summary>
        /// Formulas, one per line as type:parameter:description:formula, next to the program.
        /// </summary>
        public const string FormulaFile = "Formulas.pro";

        /// <summary>
        /// µW/cm2/nm times the wavelength in nm times this gives µmol/m2/s/nm.
        /// </summary>
        private const double PhotonFluxFactor = 8.3593e-5;

        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        /// <summary>
        /// Holds one entry per tab page, in page order; only kinds that have spectra get one.
        /// </summary>
        private readonly List<Kind> kinds = new List<Kind>();
        /// <summary>
        /// Holds the formula results of all kinds. Each SetData replaces it, and the grids and
        /// exporters share it.
        /// </summary>
        private ComputedData computed = new ComputedData();

        public RawDataV2 Data { get; private set; }

        /// <summary>
        /// Groups one tab's controls. Name is both the tab title and the key that SeriesOf and
        /// ItemsOf look up.
        /// </summary>
        private class Kind
        {
            public string Name;
            public SpectrumChart Chart;
            public SpectrumListView Legend;
            public SpectrumDataGridView Grid;

            /// <summary>
            /// Built from the chart on each read, so it lists the series present in the order they
            /// were added.
            /// </summary>
            public SpectrumSeries[] Series => Chart.Series.Cast<SpectrumSeries>().ToArray();
        }

        public SpectrumView()
        {
            Controls.Add(tabs);
        }

        public void SetData(RawDataV2 data)
        {
            Data = data;
            // The focus leaves the pages first: Mono re-enters the tab control with a stale index
            // when the focused control goes with its page.
            tabs.Focus();
            // Old pages, kinds and results are cleared before new ones are built, so nothing from
            // an earlier data set survives.
            tabs.TabPages.Clear();
            kinds.Clear();
            computed = new ComputedData();
            // The formula file is read from the program's folder on every SetData.
            var evaluator = new EvaluatorNumerix(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FormulaFile));
            // Dark and reference spectra serve only as inputs and get no series of their own.
            var spectra = data.SpecList.Where(s => s.TypeID != TypeID.Dark && s.TypeID != TypeID.Reference).ToList();
            var calibration = Calibration(data);

            AddKind(SpectrumName.Scope, TypeID.Scope, spectra, s => s.ToArray(TypeID.Scope), evaluator, true,
                (f, c) => new ScopeTable(data, f, c));
            // A spectrum joins this tab when it was measured as transmittance or carries a
            // reference index of 0 or more. ToArray then gives its values for this type, and the
            // same rule applies to absorbance.
            AddKind(SpectrumName.Transmittance, TypeID.Transmittance, spectra.Where(s => s.TypeID == TypeID.Transmittance || s.Reference >= 0),
                s => s.ToArray(TypeID.Transmittance), evaluator, true, (f, c) => new TransmittanceTable(data, f, c));
            AddKind(SpectrumName.Absorbance, TypeID.Absorbance, spectra.Where(s => s.TypeID == TypeID.Absorbance || s.Reference >= 0),
                s => s.ToArray(TypeID.Absorbance), evaluator, true, (f, c) => new AbsorbanceTable(data, f, c));
            var scopeTime = spectra.Where(s => s.TypeID == TypeID.ScopeTime).ToList();
            // Each pixel's value is multiplied by the calibration factor for that pixel index; for
            // example, a value of 200 at pixel 10 with a factor of 0.5 gives 100.
            Func<SpectrumData, double[]> irradiance = s => s.ToArray(TypeID.ScopeTime).Select((v, i) => v * calibration(i)).ToArray();
            AddKind(SpectrumName.Irradiance, TypeID.ScopeTime, scopeTime, irradiance, evaluator, true,
                (f, c) => new IrradianceTable(data, f, c));
            // Photon flux reuses the irradiance values, each multiplied by its wavelength and
            // PhotonFluxFactor: 100 µW/cm2/nm at 500 nm gives 100 × 500 × 8.3593e-5 ≈ 4.18
            // µmol/m2/s/nm. Its compute flag is false, so no formulas are evaluated for it.
            AddKind(SpectrumHeaders.PhotonFluxDensity, TypeID.ScopeTime, scopeTime,
                s => irradiance(s).Select((v, i) => v * s.WaveToArray()[i] * PhotonFluxFactor).ToArray(), evaluator, false,
                (f, c) => new IrradianceTable(data, f, c));
        }

        /// <summary>
        /// The per-pixel irradiance calibration from the device's iconst constants.
        /// </summary>
        private static Func<int, double> Calibration(RawDataV2 data)
        {
            var config = new Config();
            // Without device info, the Config keeps whatever it holds when newly created.
            if (!string.IsNullOrEmpty(data.DeviceInfo))
                config.Deserialize(data.DeviceInfo);
            // Without iconst, every pixel gets a factor of 1, so irradiance equals the scope-time
            // values.
            if (config.device.iconst == null)
                return i => 1;
#pragma warning disable 618
            // CS0618 is the obsolete-member warning. RawData is used here only for its
            // CalibIrradiance, and the returned delegate keeps this object alive.
            var raw = new RawData(null) { IConst = config.device.iconst };
#pragma warning restore 618
            return raw.CalibIrradiance;
        }

        private void AddKind(string name, TypeID formulaType, IEnumerable<SpectrumData> spectra, Func<SpectrumData, double[]> values,
            EvaluatorNumerix evaluator, bool compute, Func<IEnumerable<SpectrumFormula>, ComputedData, SpectrumDataTable> table)
        {
            var list = spectra.ToList();
            // An empty kind adds no tab, no Kind entry and, through CheckVisibleTab, no export
            // items.
            if (list.Count == 0)
                return;

            var kind = new Kind
            {
                Name = name,
                Chart = new SpectrumChart { Dock = DockStyle.Fill },
                Legend = new SpectrumListView { Dock = DockStyle.Right, Width = 200, CheckBoxes = true },
                Grid = new SpectrumDataGridView { Dock = DockStyle.Bottom, Height = 160, AllowUserToAddRows = false },
            };
            // Each series refers to its area by this name, so the two names must match.
            kind.Chart.ChartAreas.Add(new ChartArea { Name = "ChartArea1" });
            // Only formulas of formulaType reach the grid's table. Both scope-time kinds pass the
            // same type and so share one formula set.
            var formulas = evaluator.Formulas.Where(f => f.SpectrumType == formulaType).ToList();
            foreach (var spectrum in list)
            {
                double[] y = values(spectrum);
                var series = new SpectrumSeries(spectrum, spectrum.MeasureIndex) { ChartType = SeriesChartType.FastLine, ChartArea = "ChartArea1" };
                double[] x = spectrum.WaveToArray();
                // Points pair wavelength and value pixel by pixel. The loop runs over the length
                // of y, so x must be at least as long.
                for (int i = 0; i < y.Length; i++)
                    series.Points.AddXY(x[i], y[i]);
                // The count taken before adding is the new series' position in the chart.
                int index = kind.Chart.Series.Count;
                kind.Chart.AddSeries(series, index);
                kind.Legend.CreateItem(series.Color, spectrum.Name, spectrum, spectrum.MeasureIndex);
                // Eval receives the kind's name, and ItemsOf later looks for results whose
                // NameOfSpectrum equals a kind's name.
                if (compute)
                    computed.Add(spectrum, evaluator.Eval(formulaType, new VectorValues(x, y), name));
            }
            // The grid is bound only after all spectra of this kind are added, to the shared
            // computed, which also holds the results of earlier kinds.
            kind.Grid.DataSource = table(formulas, computed);
            kind.Legend.ItemChecked += (s, e) =>
            {
                var spectrum = (SpectrumData)e.Item.Tag;
                kind.Chart.SetSeriesEnabled(spectrum, e.Item.Checked);
                // A row is hidden only while the grid has a BindingContext, which it gets through
                // its parent chain.
                if (kind.Grid.BindingContext != null)
                    kind.Grid.SetRowVisibility(spectrum, e.Item.Checked);
            };
            // A name edited in any grid reaches every kind through Rename.
            kind.Grid.OnSpectrumDescriptionChanged += Rename;

            var page = new TabPage(name) { Name = name };
            // Fill is added first so that it is laid out last, taking the space left by the
            // right-docked legend and the bottom-docked grid.
            page.Controls.Add(kind.Chart);
            page.Controls.Add(kind.Legend);
            page.Controls.Add(kind.Grid);
            tabs.TabPages.Add(page);
            kinds.Add(kind);
        }

        /// <summary>
        /// Renames the spectrum itself once and then updates its text in every kind, since one
        /// spectrum can appear on several tabs.
        /// </summary>
        private void Rename(SpectrumData spectrum, string name)
        {
            spectrum.SetName(name);
            foreach (var kind in kinds)
            {
                kind.Legend.EditItemText(name, spectrum);
                kind.Grid.EditRowValue("Name", name, spectrum);
            }
        }

        public void LoadFromFile(ProgressDialog dlg, string file)
        {
            // The label goes through SetLabel because the dialog may belong to another thread.
            SetLabel(dlg, "Loading " + Path.GetFileName(file) + "...");
            var data = RawDataV2.Load(file);
            SetLabel(dlg, "Showing data...");
            SetData(data);
        }

        private static void SetLabel(ProgressDialog dlg, string text)
        {
            // When called from a thread other than the dialog's, the change is marshalled to the
            // dialog's thread with Invoke.
            if (dlg.InvokeRequired)
                dlg.Invoke((MethodInvoker)(() => dlg.ChangeLabel = text));
            else
                dlg.ChangeLabel = text;
        }

        /// <summary>
        /// Gives every measurement the fix of the GPS log nearest to it in time (within five
        /// minutes) and returns how many measurements got one.
        /// </summary>
        public int AddGPS(string file)
        {
            List<GpsTimeData> fixes;
            using (var stream = File.OpenRead(file))
                fixes = GpsDataFileParser.Parse(stream);
            // A null parse result attaches nothing and returns 0.
            if (fixes == null)
                return 0;

            var log = new GpsList();
            fixes.ForEach(fix => log.Add(new GpsItem(fix.Time, fix.Longitude, fix.Latitude)));
            int attached = 0;
            foreach (var measurement in Data.MeasureData)
            {
                // A null result means no fix was close enough; such a measurement keeps any GPS
                // item it already had.
                var fix = log.FindNearest(measurement.Time);
                if (fix == null)
                    continue;
                // Earlier GPS items are removed before the new one is added, so afterwards a
                // measurement holds exactly one.
                measurement.Measurements.RemoveAll(i => i is GpsData);
                measurement.Measurements.Add(new GpsData(fix.Latitude, fix.Longitude, Data));
                attached++;
            }
            // The view is rebuilt only when something changed. The new GpsData items are not in
            // the saved set, so Data.Modified becomes true.
            if (attached > 0)
                SetData(Data);
            return attached;
        }

        /// <summary>
        /// Offers the export items that have data.
        /// </summary>
        public void CheckVisibleTab(ExportForm dlg)
        {
            // Offers items in this order: raw data, then each kind's items in tab order, then
            // flash data.
            var items = new List<ExportItem>();
            if (Data.SpecList.Count > 0)
                items.Add(ExportItem.RawData);
            foreach (var kind in kinds)
                items.AddRange(ItemsOf(kind.Name));
            if (Data.FlashList.Count > 0)
                items.Add(ExportItem.FlashData);
            dlg.Offer(items);
        }

        private IEnumerable<ExportItem> ItemsOf(string kind)
        {
            // A computed item is offered only when some result for this kind has values; for
            // example, Scope with results offers Scope and ScopeComputed.
            bool results = computed.LResultValue.Any(r => r.NameOfSpectrum == kind && r.Values.Count > 0);
            switch (kind)
            {
                case SpectrumName.Scope:
                    return results ? new[] { ExportItem.Scope, ExportItem.ScopeComputed } : new[] { ExportItem.Scope };
                case SpectrumName.Transmittance:
                    return results ? new[] { ExportItem.Transmittance, ExportItem.TransmittanceComputed } : new[] { ExportItem.Transmittance };
                case SpectrumName.Absorbance:
                    return results ? new[] { ExportItem.Absorbance, ExportItem.AbsorbanceComputed } : new[] { ExportItem.Absorbance };
                case SpectrumName.Irradiance:
                    return results ? new[] { ExportItem.Irradiance, ExportItem.IrradianceComputed } : new[] { ExportItem.Irradiance };
                // Any other name, which here means the photon flux kind, offers only its data,
                // because no formulas are computed for it.
                default:
                    return new[] { ExportItem.PhotonFluxDensity };
            }
        }

        public void ExportToFile(string path, ExportSettings settings, char separator)
        {
            // Exporters are built in the order in which the settings list the items.
            var items = settings.ExportItems.Select(item => ExportOf(item, separator)).ToList();
            FileExporter.Export(path, items, settings, separator);
        }

        private IExportItem ExportOf(ExportItem item, char separator)
        {
            switch (item)
            {
                case ExportItem.RawData: return new ExportRawData(Data, computed, separator);
                case ExportItem.Scope: return new ExportScope(Data, SeriesOf(SpectrumName.Scope), computed, separator);
                case ExportItem.Transmittance: return new ExportTransmittance(Data, SeriesOf(SpectrumName.Transmittance), computed, separator);
                case ExportItem.Absorbance: return new ExportAbsorbance(Data, SeriesOf(SpectrumName.Absorbance), computed, separator);
                case ExportItem.Irradiance: return new ExportIrradiance(Data, SeriesOf(SpectrumName.Irradiance), computed, separator);
                case ExportItem.PhotonFluxDensity: return new ExportPhotonFluxDensity(Data, SeriesOf(SpectrumHeaders.PhotonFluxDensity), computed, separator);
                case ExportItem.FlashData: return new ExportFlash(Data, computed, separator);
                case ExportItem.ScopeComputed: return new ExportComputedScope(Data, computed, separator);
                case ExportItem.TransmittanceComputed: return new ExportComputedTransmittance(Data, computed, separator);
                case ExportItem.AbsorbanceComputed: return new ExportComputedAbsorbance(Data, computed, separator);
                // The default covers IrradianceComputed and any value not listed above.
                default: return new ExportComputedIrradiance(Data, computed, separator);
            }
        }

        private SpectrumSeries[] SeriesOf(string kind)
        {
            // First throws InvalidOperationException when no kind has that name, so only items
            // that CheckVisibleTab offered for the current data are safe to pass.
            return kinds.First(k => k.Name == kind).Series;
        }
    }
}
