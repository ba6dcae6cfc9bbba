/*
 * Writes the transmittance series as one table section. It writes a title cell, the base class's
 * time, index, description, GPS and header rows built from the series, then the value rows, then
 * the base ending.
 */
using SpectraPen.Unit.DataV2;
using System.IO;
using SpectraPen.CustomControls;

namespace SpectraPen.Data.ExportClasses
{
    public class ExportTransmittance : SpectraPen.Unit.Data.ExportClasses.ExportSpectumSeries
    {
        public ExportTransmittance(RawDataV2 data, SpectrumSeries[] series, ComputedData computed, char separator) :
            base(data, series, computed, separator, "Transmittance")
        {
        }

        public override void Export(TextWriter writer, SpectraPen.Unit.Data.ExportClasses.ExportSettings exportSettings)
        {
            writer.Write(spectrumName + listSeparator);
            WriteTime(writer, series);
            WriteIndex(writer, series);
            WriteDescription(writer, series);
            WriteGPS(writer, series);
            WriteSpectrumHeaders(writer, series);
            // The Interpolation flag alone decides which base method writes the value rows.
            if (exportSettings.Interpolation)
            {
                ExportInterpolatedValues(writer);
            }
            else
                ExportValues(writer);
            WriteEnding(writer, spectrumName, exportSettings.ExportFileSettings);
        }
    }
}
