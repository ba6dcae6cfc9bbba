/*
 * Alias strings for photon flux density, irradiance and luminance, each formed as Irradiance
 * followed by one letter.
 */
namespace SpectraPen
{
    internal static class FormulaSpectrumAlias
    {
        public const string PhotonFluxDensity = "IrradianceE";

        public const string Irradiance = "IrradianceW";

        public const string Luminance = "IrradianceL";
    }
}
