/*
 * Holds the device description as JSON-mapped public fields: Deserialize fills this existing
 * object from the DI reply text through Json.NET, and Serialize turns it back into JSON with the
 * same field names.
 */
using Newtonsoft.Json;

namespace DeviceLib
{
    /// <summary>
    /// The device configuration as the DI command returns it.
    /// </summary>
    public class Config
    {
        public ConfigDevice device = new ConfigDevice();

        public void Deserialize(string json)
        {
            // Keys missing from the JSON leave the matching fields at their current values.
            JsonConvert.PopulateObject(json, this);
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class ConfigDevice
    {
        public string type;
        public string front;
        public string hw;
        public string spectrometer;
        public string led;
        public string filters;
        public string fw;
        public double[] sconst;
        public double[] iconst;
        public double[] lconst;
        public double[] tconst;
        public string serial;
    }
}
