/*
 * Spectrum type codes stored as bytes, with Unknown as zero.
 */
namespace SpectraPen.Unit.DataV2
{
    public enum TypeID : byte
    {
        Unknown,
        Dark,
        Reference,
        Scope,
        Absorbance,
        Transmittance,
        ScopeTime,
    }
}
