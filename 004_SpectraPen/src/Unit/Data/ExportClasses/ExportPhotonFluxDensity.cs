/*
 * Writes the photon flux density series as a table section. It writes a title cell with its unit,
 * then the time, index, description, GPS and header rows built from the series. The value rows
 * follow, interpolated when the settings ask for it, and then the base ending.
 */
using SpectraPen.CustomControls;
using SpectraPen.Data;
using SpectraPen.Unit.DataV2;
using System.IO;

namespace SpectraPen.Unit.Data.ExportClasses
{
    public class ExportPhotonFluxDensity : ExportSpectumSeries
    {
        public ExportPhotonFluxDensity(RawDataV2 data, SpectrumSeries[] photonFluxDensitySeries, ComputedData computed, char separator) :
            base(data, photonFluxDensitySeries, computed, separator, "PhotonFluxDensity")
        {
        }

        public override void Export(TextWriter writer, ExportSettings exportSettings)
        {
            WritePhotonFluxDensityHeader(writer);

            if (exportSettings.Interpolation)
            {
                ExportInterpolatedValues(writer);
            }
            else
            {
                ExportValues(writer);
            }
            // The ending uses the spaced title, not the spectrumName passed to the base.
            WriteEnding(writer, "Photon Flux Density", exportSettings.ExportFileSettings);
        }

        private void WritePhotonFluxDensityHeader(TextWriter writer)
        {
            // A tab separates the title from its unit inside the first cell.
            writer.Write("Photon Flux Density \t [µmol/m2/s/nm]" + this.listSeparator);
            WriteTime(writer, series);
            WriteIndex(writer, series);
            WriteDescription(writer, series);
            WriteGPS(writer, series);
            WriteSpectrumHeaders(writer, series);
        }
    }
}
