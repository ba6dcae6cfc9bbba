using System;
using System.Globalization;
using System.IO;
using DeviceLib.Unit.GPS;

namespace SpectraPen.Data
{
    /// <summary>
    /// One flash reading: the light and emission settings plus four raw counts used by Compute.
    /// </summary>
    public class FlashMeasure
    {
        /// <summary>
        /// Reference background.
        /// </summary>
        public ushort RefBackground = 0;
        /// <summary>
        /// Reference.
        /// </summary>
        public ushort Reference = 0;
        /// <summary>
        /// Background.
        /// </summary>
        public ushort Background = 0;
        /// <summary>
        /// Value.
        /// </summary>
        public ushort Value = 0;

        /// <summary>
        /// Time of measurement.
        /// </summary>
        public DateTime Time { get; set; }
        /// <summary>
        /// Type of measured data, between reflectance, fluorescence.
        /// </summary>
        public Typ Type { get; set; }
        /// <summary>
        /// Used light.
        /// </summary>
        public ushort Light { get; set; }
        /// <summary>
        /// Used first filter of emission light.
        /// </summary>
        public ushort Emission { get; set; }
        /// <summary>
        /// GPS. If it is available.
        /// </summary>
        public GpsItem Gps { get; set; }

        /// <summary>
        /// Return computed result.
        /// </summary>
        public string Result
        {
            get
            {
                return Compute();
            }
        }

        public enum Typ : byte
        {
            Unknown = 0,
            Reflectance = 1, 
            Fluoroscence = 2,
        }

        public FlashMeasure()
        {
            Gps = null;
        }

        /// <summary>
        /// The raw flash field carries no time of its own, so the caller passes the time of the
        /// last Time field.
        /// </summary>
        public FlashMeasure(DateTime time, BinaryReader reader)
        {
            Time = time;
            Parse(reader);
        }

        public string ToJSON()
        {
            string outJson =    "{";
            outJson +=                  "\"time\":\"" + Time.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "\",";
            outJson +=                  "\"type\":\"" + Type.ToString() + "\",";
            outJson +=                  "\"light\":" + Light.ToString() + ",";
            outJson +=                  "\"emmission\":" + Emission.ToString() + ",";
            outJson +=                  "\"gps\":\"" + ((Gps == null) ? "\"," : Gps + "\",");
            // A result that is no finite number, as a division by zero gives, is written as null.
            outJson +=                  "\"result\":" + (double.TryParse(Result, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) && !double.IsNaN(result) && !double.IsInfinity(result) ? Result : "null");
            outJson +=               "}";

            return outJson;
        }

        /// <summary>
        /// Reflectance is (Value - Background) / (Reference - RefBackground); (900 - 100) / (1100 -
        /// 100) prints "0.800". Fluorescence is Value - Background printed with three decimals, so
        /// 800 prints "800.000". The ushort fields are promoted to int before subtracting, so 50 -
        /// 100 gives -50 rather than wrapping.
        /// </summary>
        private string Compute()
        {
            switch (Type)
            {
                case FlashMeasure.Typ.Reflectance:
                    double value = 0;
                    try
                    {
                        value = (double)(Value - Background) / (double)(Reference - RefBackground);
                    }
                    catch 
                    { 
                        value = double.NaN; 
                    }

                    return value.ToString("F03", CultureInfo.InvariantCulture);
                case FlashMeasure.Typ.Fluoroscence:
                    int flu = Value - Background;
                    return flu.ToString("F03", CultureInfo.InvariantCulture);
                default:
                    return double.NaN.ToString(CultureInfo.InvariantCulture);
            }
        }
        
        /// <summary>
        /// Parse flash.
        /// </summary>
        /// <param name="reader">Binary reader.</param>
        private void Parse(BinaryReader reader)
        {
            // Each count is read as Int16 and cast to ushort, which keeps the bit pattern: 0xFFFF
            // is read as -1 and becomes 65535. The field is 13 bytes: one type byte and six 16-bit
            // values.
            Type = (Typ)(reader.ReadByte());
            Light = (ushort)(reader.ReadInt16());
            Emission = (ushort)(reader.ReadInt16());
            RefBackground = (ushort)(reader.ReadInt16());
            Reference = (ushort)(reader.ReadInt16());
            Background = (ushort)(reader.ReadInt16());
            Value = (ushort)(reader.ReadInt16());
        }

        /// <summary>
        /// Writes to binary file structure.
        /// </summary>
        /// <param name="writer">Binary writer.</param>
        public void SaveTo(BinaryWriter writer)
        {
            // Time (8 bytes) first, then the 13 data bytes. LoadFrom reads them back in the same
            // order.
            WriteTime(writer);
            WriteData(writer);
        }

        /// <summary>
        /// Loads from binary file stream.
        /// </summary>
        /// <param name="reader">Binary reader.</param>
        public void LoadFrom(BinaryReader reader)
        {
            ReadTime(reader);
            ReadData(reader);
        }

        private void WriteTime(BinaryWriter writer)
        {
            // ToBinary keeps the DateTime Kind. FromBinary returns a local time in the reading
            // machine's time zone.
            writer.Write(Time.ToBinary());
        }

        private void ReadTime(BinaryReader reader)
        {
            Time = DateTime.FromBinary(reader.ReadInt64());
        }

        private void WriteData(BinaryWriter writer)
        {
            writer.Write((byte)Type);
            writer.Write(Light);
            writer.Write(Emission);
            writer.Write(RefBackground);
            writer.Write(Reference);
            writer.Write(Background);
            writer.Write(Value);
        }

        private void ReadData(BinaryReader reader)
        {
            Type = (Typ)(reader.ReadByte());
            Light = (ushort)(reader.ReadInt16());
            Emission = (ushort)(reader.ReadInt16());
            RefBackground = (ushort)(reader.ReadInt16());
            Reference = (ushort)(reader.ReadInt16());
            Background = (ushort)(reader.ReadInt16());
            Value = (ushort)(reader.ReadInt16());
        }
    }
}
