/*
 * Callback that carries a spectrum and its new description text.
 */
using System.Windows.Forms.DataVisualization.Charting;
using SpectraPen.Unit.DataV2;
namespace SpectraPen.CustomControls
{
    public delegate void SpectrumDescEventHandler(SpectrumData spec, string desc);
}
