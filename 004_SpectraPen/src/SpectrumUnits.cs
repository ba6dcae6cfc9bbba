/*
 * Unit labels, in square brackets, for photon flux density and irradiance.
 */
namespace SpectraPen
{
    internal static class SpectrumUnits
    {
        public const string PhotonFluxDensity = "[µmol/m2/s/nm]";

        public const string Irradiance = "[µW/cm2/nm]";
    }
}
