/*
 * Header texts for raw data, flash data and photon flux density.
 */
namespace SpectraPen
{
    internal static class SpectrumHeaders
    {
        public const string RawData = "Raw Data";

        public const string FlashData = "Flash Data";

        public const string PhotonFluxDensity = "Photon Flux Density";
    }
}
