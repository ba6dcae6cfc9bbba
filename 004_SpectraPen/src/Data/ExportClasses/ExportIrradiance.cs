/*
 * Writes the irradiance block. It writes a header whose first cell carries the irradiance unit,
 * then the inherited metadata and spectrum-header rows. The raw or interpolated values chosen by
 * ExportSettings follow, and the inherited ending closes the block.
 */
using System.IO;
using SpectraPen.CustomControls;
using SpectraPen.Unit;
using SpectraPen.Unit.DataV2;
using SpectraPen.Unit.Data.ExportClasses;

namespace SpectraPen.Data.ExportClasses
{
    public class ExportIrradiance : ExportSpectumSeries
    {
        public ExportIrradiance(RawDataV2 data, SpectrumSeries[] irradianceSeries, ComputedData computed, char separator) : base(data, irradianceSeries, computed, separator, "Irradiance")
        {
        }

        public override void Export(TextWriter writer, ExportSettings exportSettings)
        {
            WriteIrradianceHeader(writer);
            // Interpolation changes only how the values are written; the header is the same either
            // way.
            if (exportSettings.Interpolation)
            {
                ExportInterpolatedValues(writer);
            }
            else
            {
                ExportValues(writer);
            }

            WriteEnding(writer, spectrumName, exportSettings.ExportFileSettings);
        }

        /// <summary>
        /// Write header for Irradiance.
        /// </summary>
        /// <param name="writer">Text writer.</param>
        private void WriteIrradianceHeader(TextWriter writer)
        {
            // The unit label follows a tab inside the first cell, so the name and the unit share
            // one field ahead of the list separator.
            writer.Write(spectrumName + " \t [µW/cm2/nm]" + listSeparator);
            WriteTime(writer, series);
            WriteIndex(writer, series);
            WriteDescription(writer, series);
            WriteGPS(writer, series);
            WriteSpectrumHeaders(writer, series);
        }
    }
}
