/*
 * Writes every spectrum of the raw data side by side as one table section. It writes a title cell,
 * rows for time, index, description and GPS, a header row of spectrum types, then one line per
 * wavelength and the base ending. The wavelength axis and the row count come from the first
 * spectrum, and all spectra are read against it. With interpolation on, values are resampled at
 * whole nanometres; otherwise the measured points are written as they are.
 */
using SpectraPen.Unit.DataV2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Math = System.Math;

namespace SpectraPen.Data.ExportClasses
{
    public class ExportRawData : SpectraPen.Unit.Data.ExportClasses.ExportSpectrumBase
    {
        public ExportRawData(RawDataV2 data, ComputedData computed, char separator) : base(data, computed, separator, "Raw Data")
        {
        }

        public override void Export(TextWriter writer, Unit.Data.ExportClasses.ExportSettings exportSettings)
        {
            writer.Write(spectrumName + this.listSeparator);
            WriteTime(writer);
            WriteIndex(writer, data.SpecList);
            WriteDescription(writer);
            WriteGPS(writer);
            WriteSpectrumHeaders(writer, data.SpecList);
            // Throws if SpecList is empty. A spectrum with fewer points than the first one fails
            // on Data[j] below.
            var rowNumber = data.SpecList[0].Data.Count();
            var waves = data.SpecList[0].WaveToArray();

            if (exportSettings.Interpolation)
            {
                // Convert.ToInt32 rounds to the nearest integer, with ties going to even. With
                // waves from 340.4 to 850.6, min is 340 and max is 851, so the loop writes 341 to
                // 850 and leaves out both ends.
                var min = Convert.ToInt32(waves[0]);
                var max = Convert.ToInt32(waves.Last());
                var yValues = GetYValues();

                for (int x = min + 1; x < max; x++)
                {
                    writer.Write(x.ToString(info));
                    foreach (var yValue in yValues)
                    {
                        // A VectorValues is built afresh for every cell from the shared
                        // wavelengths and this spectrum's values. A separator comes before each
                        // value, so interpolated rows have no trailing separator.
                        var vectorValues = new VectorValues(waves, yValue);

                        writer.Write(listSeparator);
                        writer.Write(vectorValues.FindYValueRounded(x).ToString("E", info));
                    }
                    writer.WriteLine();
                }
            }
            else
            {
                for (int j = 0; j < rowNumber; j++)
                {
                    // Measured rows write the wavelength rounded to one decimal, and every value,
                    // the last included, is followed by a separator.
                    writer.Write(waves[j].RoundToOneDecimal().ToString(info)
                        + this.listSeparator);

                    foreach (var spectrum in data.SpecList)
                        writer.Write(spectrum.Data[j].ToString("E", info)
                            + this.listSeparator
                            );

                    writer.WriteLine();
                }
            }
            WriteEnding(writer, this.spectrumName, exportSettings.ExportFileSettings);
        }
        /// <summary>
        /// Starts a new line. Dark and Reference spectra get an empty cell so that the other
        /// indices stay under their own columns.
        /// </summary>
        private void WriteIndex(TextWriter writer, IEnumerable<SpectrumData> spectrums)
        {
            writer.WriteLine();
            writer.Write("Index" + this.listSeparator);
            foreach (var sp in spectrums)
                if (sp.TypeID == TypeID.Dark ||
                    sp.TypeID == TypeID.Reference)
                    writer.Write(this.listSeparator);
                else
                    writer.Write(sp.MeasureIndex.ToString()
                        + this.listSeparator
                        );

        }

        /// <summary>
        /// The first cell labels the wavelength column. Each spectrum's column is headed by its
        /// TypeID name, in SpecList order.
        /// </summary>
        private void WriteSpectrumHeaders(TextWriter writer, IEnumerable<SpectrumData> spectrums)
        {
            writer.Write("[nm]" + this.listSeparator);

            foreach (var sp in spectrums)
                writer.Write(sp.TypeID.ToString()
                    + this.listSeparator);

            writer.WriteLine();
        }

        /// <summary>
        /// Return y values of all spectra
        /// </summary>
        /// <returns></returns>
        private double[][] GetYValues()
        {
            // Copies each spectrum's Data into its own row, giving an array indexed as
            // [spectrum][point].
            var yValues = new double[data.SpecList.Count][];
            for (int i = 0; i < yValues.Length; i++)
            {
                yValues[i] = new double[data.SpecList[i].Data.Length];
                for (int j = 0; j < yValues[i].Length; j++)
                {
                    yValues[i][j] = data.SpecList[i].Data[j];
                }
            }
            return yValues;
        }

        /// <summary>
        /// Writes one cell per spectrum, empty when GetGPS returns null. It then ends the line so
        /// the spectrum headers start on a fresh one.
        /// </summary>
        private void WriteGPS(TextWriter writer)
        {
            writer.WriteLine();
            writer.Write("GPS" + this.listSeparator);

            foreach (var rawData in data.SpecList)
            {
                var gps = rawData.GetGPS();

                if (gps != null)
                {
                    writer.Write(gps.ToString() + this.listSeparator);
                }
                else
                {
                    writer.Write(listSeparator);
                }
            }

            writer.WriteLine();
        }

    }

    public static class ExportExtension
    {
        /// <summary>
        /// Math.Round rounds halves to even, so 12.25 becomes 12.2 and 12.75 becomes 12.8.
        /// </summary>
        public static double RoundToOneDecimal(this double value)
        {
            return Math.Round(value * 10) / 10.0;
        }
    }
}
