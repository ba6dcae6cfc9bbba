/*
 * Builds one JSON object as text from a RawDataV2. It holds the device info fields, a table of 256
 * rounded wavelengths, the Scope and Transmittance spectra and every flash entry. Each spectrum
 * and flash entry is rendered by its own ToJSON.
 */
using System.Text;

namespace SpectraPen.Unit.DataV2
{
    public static class JsonWriter
    {
        public static string ToJSON(RawDataV2 rawData)
        {
            var sb = new StringBuilder();
            // Drops the last character of DeviceInfo so the fields below join the device object,
            // and the final brace closes it again. An empty DeviceInfo makes Substring throw.
            sb.Append(rawData.DeviceInfo.Substring(0, rawData.DeviceInfo.Length - 1) + ",");

            var wl = new int[256];
            for (int i = 0; i < 256; i++)
                wl[i] = (int)System.Math.Round(rawData.Wavelength(i));

            sb.Append(@"""wavelength"":" + Newtonsoft.Json.JsonConvert.SerializeObject(wl) + ",");

            sb.Append(@"""spectrum"":" + "[");

            bool first = true;
            foreach (var item in rawData.SpecList)
            {
                // Dark, Reference and all other spectrum types are left out.
                if (item.TypeID == TypeID.Scope || item.TypeID == TypeID.Transmittance)
                {
                    // first holds back the comma before the first element.
                    if (!first)
                        sb.Append(',');
                    else
                        first = false;

                    sb.Append(item.ToJSON());
                }
            }

            sb.Append("]" + ",");

            sb.Append(@"""flashdata"":" + "[");

            first = true;
            foreach (var item in rawData.FlashList)
            {
                if (!first)
                    sb.Append(',');
                else
                    first = false;

                sb.Append(item.ToJSON());
            }

            sb.Append("]" + "}");

            return sb.ToString();
        }
    }
}
