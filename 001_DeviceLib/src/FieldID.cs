namespace DeviceLib
{
    /// <summary>
    /// The id byte that starts each field of the device memory. A spectrum field of the first
    /// layout holds its own type (type, pen, dark and reference addresses, 256 counts); a
    /// reflectance field has the same layout and is stored as Unknown.
    /// </summary>
    public enum FieldID : byte
    {
        End = 0,
        Time = 1,
        FID_SpectrumV0 = 2,
        AbsorbanceSpectrum = FID_SpectrumV0,
        FID_ScopeSpectrumV0 = 3,
        ReflectanceSpectrum = 4,
        Gps = 5,
        Flash = 6,
        FID_SpectrumV2 = 7,
        FID_SpectrumV3 = 8,
    }
}
