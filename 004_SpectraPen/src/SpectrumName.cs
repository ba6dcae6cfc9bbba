/*
 * Spectrum names for irradiance, absorbance, transmittance, scope and photon flux density; the
 * last is written without spaces.
 */
namespace SpectraPen
{
    internal static class SpectrumName
    {
        public const string Irradiance = "Irradiance";

        public const string Absorbance = "Absorbance";

        public const string Transmittance = "Transmittance";

        public const string Scope = "Scope";

        public const string PhotonFluxDensity = "PhotonFluxDensity";
    }
}
