/*
 * Chart series that remembers the spectrum it plots and that spectrum's index, both fixed at
 * construction, so SpectrumChart can map series back to spectra.
 */
using System.Windows.Forms.DataVisualization.Charting;
using SpectraPen.Unit.DataV2;
namespace SpectraPen.CustomControls
{
    public class SpectrumSeries : Series
    {
        public SpectrumData Spectrum { get; private set; }

        public int SpectrumIndex { get; private set; }

        public SpectrumSeries(SpectrumData spectrum,int spectrumIndex)
        {
            this.Spectrum = spectrum;
            this.SpectrumIndex = spectrumIndex;
        }
    }
}
