/*
 * Writes spectra and their metadata as separator-delimited text, one spectrum per column. Each
 * Write helper emits one labelled row: it starts with a line break, writes the label, then one
 * value per spectrum, each followed by the separator. The helpers come in up to three forms: over
 * the enabled entries of a chart series list, over every spectrum in data.SpecList, or over the
 * computed results whose NameOfSpectrum matches, where the position of a result in LResultValue is
 * used as the position of its spectrum in LSpectrum. Subclasses implement Export by calling these
 * helpers and then writing value rows through ExportSpectumSeries.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using SpectraPen.CustomControls;
using SpectraPen.Data;
using SpectraPen.Data.ExportClasses;
using SpectraPen.Unit.DataV2;


namespace SpectraPen.Unit.Data.ExportClasses
{
    public abstract class ExportSpectrumBase : IExportItem
    {
        protected RawDataV2 data;
        protected ComputedData computed;
        protected char listSeparator;
        /// <summary>
        /// Numbers are formatted with the invariant culture, so the decimal mark is a point
        /// whatever separator is used.
        /// </summary>
        protected NumberFormatInfo info;
        protected string spectrumName;

        public ExportSpectrumBase(RawDataV2 data, ComputedData computed, char separator, string spectrumName)
        {
            this.data = data;
            this.computed = computed;
            this.listSeparator = separator;
            this.info = CultureInfo.InvariantCulture.NumberFormat;
            this.spectrumName = spectrumName;
        }
        public abstract void Export(TextWriter writer, ExportSettings exportSettings);
        protected void WriteGPS(TextWriter writer, IEnumerable<SpectrumSeries> series)
        {
            // Ends the row a previous helper left open; only the GPS rows also close their own
            // line at the end.
            writer.WriteLine();
            writer.Write("GPS" + listSeparator);
            foreach (SpectrumSeries spec in series)
            {
                if (spec.Enabled)
                {
                    GpsData gps = spec.Spectrum.GetGPS();
                    // A spectrum without GPS still gets an empty cell, so the row stays aligned
                    // with the other rows.
                    if (gps != null)
                        writer.Write(gps.ToString() + listSeparator);
                    else
                        writer.Write(listSeparator);
                }
            }
            writer.WriteLine();
        }
        
        protected void WriteGPS(TextWriter writer, string nameOfSpectrum)
        {
            // Results with other names are skipped; the rest keep their order in LResultValue.
            IEnumerable<ResultValues> list = computed.LResultValue.Where(item => item.NameOfSpectrum == nameOfSpectrum);
            writer.WriteLine();
            writer.Write("GPS" + listSeparator);
            foreach (ResultValues result in list)
            {
                // LResultValue and LSpectrum are read as parallel lists: the result's position
                // picks its spectrum. IndexOf returns the first equal entry.
                int element = computed.LResultValue.IndexOf(result); 
                GpsData gps = computed.LSpectrum[element].GetGPS();
                if (gps != null)
                    writer.Write(gps.ToString() + listSeparator);
                else
                    writer.Write(listSeparator);
            }
            writer.WriteLine();
        }

        protected void WriteTime(TextWriter writer, IEnumerable<SpectrumSeries> series)
        {
            writer.WriteLine();
            writer.Write("Time" + listSeparator);
            foreach (SpectrumSeries spec in series)
            {
                // A DateTimeFormatInfo given as format provider with no format string yields the
                // invariant general pattern, month/day/year with 24-hour time.
                if (spec.Enabled)
                    writer.Write(spec.Spectrum.GetTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat) + listSeparator);
            }
        }

        protected void WriteTime(TextWriter writer)
        {
            writer.WriteLine();
            writer.Write("Time" + listSeparator);
            foreach (SpectrumData spec in data.SpecList)
            {
                writer.Write(spec.GetTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat) + listSeparator);
            }
        }

        protected void WriteTime(TextWriter writer, string nameOfSpectrum)
        {
            IEnumerable<ResultValues> list = computed.LResultValue.Where(item => item.NameOfSpectrum == nameOfSpectrum);
            writer.WriteLine();
            writer.Write("Time" + listSeparator);
            foreach (ResultValues result in list)
            {
                int element = computed.LResultValue.IndexOf(result);
                writer.Write(computed.LSpectrum[element].GetTime().ToString(CultureInfo.InvariantCulture.DateTimeFormat) + listSeparator);
            }
        }

        protected void WriteDescription(TextWriter writer, string nameOfSpectrum)
        {
            IEnumerable<ResultValues> list = computed.LResultValue.Where(item => item.NameOfSpectrum == nameOfSpectrum);
            writer.WriteLine();
            writer.Write("Name" + listSeparator);
            foreach (ResultValues result in list)
            {
                int element = computed.LResultValue.IndexOf(result);
                // The spectrum is looked up again in SpecList, so the name comes from that list's
                // entry.
                int id = data.SpecList.IndexOf(computed.LSpectrum[element]);
                writer.Write(data.SpecList[id].Name + listSeparator);
            }
        }

        protected void WriteDescription(TextWriter writer, IEnumerable<SpectrumSeries> series)
        {
            writer.WriteLine();
            writer.Write("Name" + listSeparator);
            foreach (SpectrumSeries spec in series)
            {
                if (spec.Enabled)
                {
                    int id = data.SpecList.IndexOf(spec.Spectrum);
                    writer.Write(data.SpecList[id].Name + listSeparator);
                }
            }
        }
        protected void WriteDescription(TextWriter writer)
        {
            writer.WriteLine();
            writer.Write("Name" + listSeparator);
            foreach (SpectrumData spec in data.SpecList)
            {
                    writer.Write(spec.Name + listSeparator);
            }
        }

        protected void WriteIndex(TextWriter writer, string nameOfSpectrum)
        {
            IEnumerable<ResultValues> list = computed.LResultValue.Where(item => item.NameOfSpectrum == nameOfSpectrum);
            writer.WriteLine();
            writer.Write("Index" + listSeparator);
            foreach (ResultValues result in list)
            {
                int element = computed.LResultValue.IndexOf(result);
                // Writes the spectrum's MeasureIndex, whereas the series overload writes the
                // series' SpectrumIndex.
                int id = computed.LSpectrum[element].MeasureIndex;
                writer.Write(id.ToString() + listSeparator);
            }
        }

        protected void WriteIndex(TextWriter writer, IEnumerable<SpectrumSeries> series)
        {
            writer.WriteLine();
            writer.Write("Index" + listSeparator);
            foreach (SpectrumSeries spec in series)
            {
                if (spec.Enabled)
                {
                    writer.Write(spec.SpectrumIndex.ToString() + listSeparator);
                }
            }
        }

        protected virtual void WriteSpectrumHeaders(TextWriter writer, IEnumerable<SpectrumSeries> series)
        {
            // Header row: a wavelength label, then the same spectrumName once per enabled series.
            writer.Write("[nm]" + listSeparator);
            foreach (SpectrumSeries spec in series)
            {
                if (spec.Enabled)
                {
                    writer.Write(spectrumName + listSeparator);
                }
            }
            writer.WriteLine();
        }
        protected void WriteIndex(TextWriter writer)
        {
            writer.WriteLine();
            writer.Write("Index" + listSeparator);
            for (int index = 0; index < data.MeasureData.Count; index++)
            {
                // Dark and reference spectra leave their cell empty, so the index row still has
                // one cell per spectrum.
                if (data.SpecList[index].TypeID == TypeID.Dark || data.SpecList[index].TypeID == TypeID.Reference)
                    writer.Write(listSeparator);
                else
                    writer.Write(data.SpecList[index].MeasureIndex.ToString() + listSeparator);
            }
        }
        
        protected void WriteEnding(TextWriter writer, string spectrumName, ExportFileSettings settings)
        {
            // && binds tighter than ||, so the footer is skipped for any Excel export and for
            // multi-file CSV; among these two formats it appears only in single-file CSV, where
            // items share one file.
            if (settings.FileFormat == ExportFile.Excel || settings.FileFormat == ExportFile.CSV && settings.FileType == ExportFileType.MultiFile)
                return;

            writer.WriteLine();
            writer.WriteLine(string.Format("----------------------- End of {0} -----------------------{1}", spectrumName, listSeparator));
            writer.WriteLine();
        }
    }

    public abstract class ExportSpectumSeries : ExportSpectrumBase
    {
        protected SpectrumSeries[] series;

        public ExportSpectumSeries(RawDataV2 data, SpectrumSeries[] series, ComputedData computed,  char separator, string spectrumName)
            : base(data, computed, separator, spectrumName)
        {
            // Stored as given; the value-writing methods read series[0] for the point count, so
            // the array must not be empty.
            this.series = series;
        }

        /// <summary>
        /// Resamples every enabled series at whole wavelengths. The range comes from the first
        /// spectrum in SpecList, rounded to whole numbers, and both ends are left out. For
        /// wavelengths 340.2 to 780.6, start is 340 and end is 781, so rows run from 341 to 780.
        /// Each row holds the wavelength and, per series, FindYValueRounded at that wavelength in E
        /// format.
        /// </summary>
        protected void ExportInterpolatedValues(TextWriter writer)
        {
            int count = series[0].Points.Count;
            double[] xValues = data.SpecList[0].WaveToArray();
            int start = Convert.ToInt32(xValues[0]);
            int end = Convert.ToInt32(xValues[xValues.Length - 1]);

            double[][] YValues = GetYValues();

            for (int xIndex = (start + 1); xIndex < end; xIndex++)
            {
                //Write X Value
                writer.Write(xIndex.ToString(info));

                foreach(double[] values in YValues)
                {
                    // Pairs the first spectrum's wavelengths with this series' values; it is
                    // rebuilt for each series in every row.
                    VectorValues v = new VectorValues(xValues, values);
                    writer.Write(listSeparator);
                    writer.Write(v.FindYValueRounded(xIndex).ToString("E", info));
                }

                writer.WriteLine();
            }
        }

        /// <summary>
        /// Copies the first Y value of each point, one array per enabled series in series order,
        /// each sized by that series' own point count.
        /// </summary>
        protected double[][] GetYValues()
        {
            double[][] values = new double[series.Where(item => item.Enabled).Count()][];

            int elementIndex = 0;
            for (int index = 0; index < series.Length; index++)
            {
                if (series[index].Enabled)
                {
                    values[elementIndex] = new double[series[index].Points.Count];

                    for (int spec = 0; spec < values[elementIndex].Length; spec++)
                        values[elementIndex][spec] = series[index].Points[spec].YValues[0];

                    elementIndex++;
                }
            }

            return values;
        }

        protected void ExportValues(TextWriter writer)
        {
            int count = series[0].Points.Count;

            // The row count comes from the first series, and every enabled series is read at the
            // same point index, so each must hold at least that many points.
            for (int xIndex = 0; xIndex < count; xIndex++)
            {
                //Write X Value
                writer.Write(data.Wavelength(xIndex).RoundToOneDecimal().ToString(info));
                // Items are iterated as chart Series, which carry Enabled and Points.
                foreach (System.Windows.Forms.DataVisualization.Charting.Series serie in series)
                {
                    if (serie.Enabled)
                    {
                        writer.Write(listSeparator);
                        // E format gives scientific notation with six decimals; for example,
                        // 1234.5 becomes 1.234500E+003.
                        writer.Write(serie.Points[xIndex].YValues[0].ToString("E", info));
                    }
                }

                writer.WriteLine();
            }
        }
    }
}
