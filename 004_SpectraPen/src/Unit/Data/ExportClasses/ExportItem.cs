/*
 * Spectrum kinds that can be exported, including raw and flash data and computed forms of four
 * spectra.
 */
namespace SpectraPen.Unit.Data.ExportClasses
{
    public enum ExportItem
    {
        RawData,
        Scope,
        Transmittance,
        Absorbance,
        Irradiance,
        PhotonFluxDensity,
        FlashData,
        AbsorbanceComputed,
        IrradianceComputed,
        ScopeComputed,
        TransmittanceComputed
    }
}
