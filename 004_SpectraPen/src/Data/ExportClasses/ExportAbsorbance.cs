/*
 * Writes the absorbance block of an export. It writes a header line with the block name, then the
 * inherited time, index, description, GPS and spectrum-header rows. Next come the series values,
 * raw or interpolated as ExportSettings asks, and finally the inherited block ending.
 */
using System.IO;
using SpectraPen.CustomControls;
using SpectraPen.Unit;
using SpectraPen.Unit.Data.ExportClasses;
using SpectraPen.Unit.DataV2;

namespace SpectraPen.Data.ExportClasses
{
    public class ExportAbsorbance : ExportSpectumSeries
    {
        public ExportAbsorbance(RawDataV2 data, SpectrumSeries[] series, ComputedData computed, char separator) : base(data, series, computed, separator, "Absorbance")
        {
            
        }

        public override void Export(TextWriter writer, ExportSettings exportSettings)
        {
            writer.Write(spectrumName + listSeparator);
            WriteTime(writer, series);
            WriteIndex(writer, series);
            WriteDescription(writer, series);
            WriteGPS(writer, series);
            WriteSpectrumHeaders(writer, series);
            // Header rows are written first so the value rows line up under them.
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
    }
}
