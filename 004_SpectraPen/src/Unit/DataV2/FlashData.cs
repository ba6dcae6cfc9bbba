/*
 * Holds one flash measurement with its raw light readings and derives a result string from them
 * according to the flash type; the item also writes itself as a binary record and as a JSON
 * object.
 */
using System;
using System.Linq;
using System.Text;

namespace SpectraPen.Unit.DataV2
{
    public class FlashData : MeasurementItem
    {
        public enum FlashType: byte
        {
            Unknown = 0,
            Reflectance = 1,
            Fluoroscence = 2
        };

        public FlashType Type { get; private set; }
        public UInt16 Light { get; private set; }
        public UInt16 Emission { get; private set; }
        public UInt16 RefBackground { get; private set; }
        public UInt16 Reference { get; private set; }
        public UInt16 Background { get; private set; }
        public UInt16 Value { get; private set; }

        /// <summary>
        /// Recomputed from the raw fields on every read.
        /// </summary>
        public string Result { get { return Compute(); } }

        public FlashData(FlashType type, UInt16 light, UInt16 emission, UInt16 refBackground, UInt16 reference, UInt16 background, UInt16 value, RawDataV2 rawData) : base(100, rawData)
        {
            Type = type;
            Light = light;
            Emission = emission;
            RefBackground = refBackground;
            Reference = reference;
            Background = background;
            Value = value;
        }

        public override void ToBinary(System.IO.BinaryWriter writer)
        {
            // Tag 100 as an int, then the type byte and six UInt16 values in the order
            // GetFlashData reads them, 17 bytes in all.
            writer.Write(100);
            writer.Write((byte)Type);
            writer.Write(Light);
            writer.Write(Emission);
            writer.Write(RefBackground);
            writer.Write(Reference);
            writer.Write(Background);
            writer.Write(Value);
        }

        public string ToJSON()
        {
            StringBuilder json = new StringBuilder();
            json.Append("{");
            json.Append("\"time\":\"" + this.GetTime().ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "\",");
            json.Append("\"type\":\"" + Type.ToString() + "\",");
            json.Append("\"light\":" + Light.ToString() + ",");
            json.Append("\"emmission\":" + Emission.ToString() + ",");
            json.Append("\"gps\":\"");
            // The gps value is an empty string when no position is set.
            json.Append(this.GetGPS() == null ? "\"," : this.GetGPS().ToString() + "\",");
            // A result that is no finite number, as a division by zero gives, is written as null.
            json.Append("\"result\":" + (double.TryParse(Result, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double result) && !double.IsNaN(result) && !double.IsInfinity(result) ? Result : "null"));

            json.Append('}');
            return json.ToString();
        }

        private string Compute()
        {
            switch (Type)
            {
                case FlashType.Reflectance:
                    double reflectance = 0;
                    try
                    {
                        // UInt16 operands are promoted to int, so the differences can be negative.
                        // For example, Value 1200, Background 200, Reference 2200 and
                        // RefBackground 200 give 1000 / 2000 = 0.500. Double division by zero
                        // gives infinity or NaN.
                        reflectance = (double)(Value - Background) / (double)(Reference - RefBackground);
                    }
                    catch
                    {
                        reflectance = Double.NaN;
                    }

                    return reflectance.ToString("F03", System.Globalization.CultureInfo.InvariantCulture);
                case FlashType.Fluoroscence:
                    // Value minus Background as an int, shown with three decimals; for example,
                    // 1000 gives 1000.000.
                    int fluorescence = Value - Background;
                    return fluorescence.ToString("F03", System.Globalization.CultureInfo.InvariantCulture);
                case FlashType.Unknown:
                default:
                    // Any other type gives the invariant NaN text.
                    return Double.NaN.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
