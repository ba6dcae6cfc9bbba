namespace SpectraPen
{
    internal static class ComputedSpectrumName
    {
        public const string ComputedIrradiance = "Computed Irradiance";

        /// <summary>
        /// Display names for computed spectra, each being the plain spectrum name prefixed with
        /// Computed.
        /// </summary>
        public const string ComputedAbsorbance = "Computed Absorbance";

        public const string ComputedTransmittance = "Computed Transmittance";

        public const string ComputedScope = "Computed Scope";
    }
}
