using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DeviceLib.Unit.GPS;

namespace DeviceLib
{
    /// <summary>
    /// A spectrum as the device stores it: 256 counts, its type, and the dark and reference
    /// spectra it refers to (list positions, -1 for none; device addresses before parsing).
    /// </summary>
    public class Spectrum
    {
        /// <summary>
        /// Same numbers as SpectraPen.Unit.DataV2.TypeID: RAW is a plain scope, and reflectance is
        /// stored as transmittance.
        /// </summary>
        public enum TypeID : byte
        {
            Unknown = 0,
            DARK = 1,
            Reference = 2,
            Scope = 3,
            RAW = Scope,
            Absorbance = 4,
            Transmittance = 5,
            Reflectance = Transmittance,
        }

        private const int Pixels = 256;

        public TypeID ID { get; set; }
        public string Name { get; private set; }
        public ushort IntegrationTime { get; private set; }
        public int DarkCurrent { get; set; }
        public int Reference { get; set; }
        public ushort[] Data { get; private set; }
        public DateTime Time { get; private set; }
        public GpsItem Gps { get; set; }

        public Spectrum()
            : this(DateTime.Now)
        {
        }

        public Spectrum(DateTime time)
        {
            Time = time;
            Name = string.Empty;
            DarkCurrent = -1;
            Reference = -1;
            Data = new ushort[Pixels];
        }

        public Spectrum(DateTime time, TypeID type, string name, ushort integrationTime, int darkCurrent, int reference, ushort[] data)
        {
            Time = time;
            ID = type;
            Name = name ?? string.Empty;
            IntegrationTime = integrationTime;
            DarkCurrent = darkCurrent;
            Reference = reference;
            Data = data;
        }

        /// <summary>
        /// Reads a spectrum field of device memory; the dark and reference addresses become
        /// positions in offsetList, which holds the start address of every spectrum field so far.
        /// </summary>
        public Spectrum(DateTime time, BinaryReader reader, List<int> offsetList)
            : this(time)
        {
            ID = (TypeID)reader.ReadByte();
            reader.ReadByte(); // pen
            DarkCurrent = ToIndex(reader.ReadInt32(), offsetList);
            Reference = ToIndex(reader.ReadInt32(), offsetList);
            for (int i = 0; i < Pixels; i++)
                Data[i] = reader.ReadUInt16();
        }

        public Spectrum(DateTime time, BinaryReader reader, List<int> offsetList, TypeID type)
            : this(time, reader, offsetList)
        {
            ID = type;
        }

        private static int ToIndex(int address, List<int> offsetList)
        {
            return address == 0 ? -1 : offsetList.IndexOf(address);
        }

        /// <summary>
        /// A smooth peak over a dark level, with a little noise.
        /// </summary>
        public void GenData()
        {
            var random = new Random();
            for (int i = 0; i < Data.Length; i++)
                Data[i] = (ushort)(400 + 3000 * Math.Exp(-Math.Pow((i - 128) / 45.0, 2)) + random.Next(0, 40));
        }

        /// <summary>
        /// Writes a time field, a spectrum field and a GPS field as the device stores them, and
        /// returns the offset of the spectrum field from where writing began.
        /// </summary>
        public int FakeSaveTo(BinaryWriter writer)
        {
            long start = writer.BaseStream.Position;
            writer.Write((byte)FieldID.Time);
            writer.Write((uint)((Time.Year - 2000) << 26 | Time.Day << 21 | Time.Hour << 16 | Time.Month << 12 | Time.Minute << 6 | Time.Second));
            int spectrum = (int)(writer.BaseStream.Position - start);
            writer.Write((byte)FieldID.FID_SpectrumV0);
            writer.Write((byte)ID);
            writer.Write((byte)0); // pen
            writer.Write(Math.Max(DarkCurrent, 0));
            writer.Write(Math.Max(Reference, 0));
            foreach (ushort value in Data)
                writer.Write(value);
            if (Gps != null)
            {
                writer.Write((byte)FieldID.Gps);
                Gps.Write(writer);
            }
            return spectrum;
        }

        public void SaveTo(BinaryWriter writer)
        {
            writer.Write(Time.ToBinary());
            writer.Write((byte)ID);
            writer.Write(Name);
            writer.Write(IntegrationTime);
            writer.Write(DarkCurrent);
            writer.Write(Reference);
            writer.Write(Data.Length);
            foreach (ushort value in Data)
                writer.Write(value);
        }

        public void LoadFrom(BinaryReader reader)
        {
            Time = DateTime.FromBinary(reader.ReadInt64());
            ID = (TypeID)reader.ReadByte();
            Name = reader.ReadString();
            IntegrationTime = reader.ReadUInt16();
            DarkCurrent = reader.ReadInt32();
            Reference = reader.ReadInt32();
            Data = new ushort[reader.ReadInt32()];
            for (int i = 0; i < Data.Length; i++)
                Data[i] = reader.ReadUInt16();
        }

        /// <summary>
        /// Counts less the dark spectrum; divided by the reference for transmittance, and as
        /// -log10 of that for absorbance.
        /// </summary>
        public string ToJSON(List<Spectrum> all)
        {
            double[] values = Data.Select(v => (double)v).ToArray();
            if (DarkCurrent >= 0)
                for (int i = 0; i < values.Length; i++)
                    values[i] -= all[DarkCurrent].Data[i];
            if (Reference >= 0 && (ID == TypeID.Transmittance || ID == TypeID.Absorbance))
                for (int i = 0; i < values.Length; i++)
                {
                    double reference = all[Reference].Data[i];
                    values[i] = reference == 0 ? 0 : values[i] / reference;
                    if (ID == TypeID.Absorbance)
                        values[i] = values[i] != 0 ? -Math.Log10(Math.Abs(values[i])) : 0;
                }

            var str = new StringBuilder();
            str.Append("{\"time\":\"" + Time.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "\",");
            str.Append("\"gps\":\"" + Gps + "\",");
            str.Append("\"type\":\"" + ID + "\",\"data\":[");
            str.Append(string.Join(",", values.Select(v => v.ToString("F05", CultureInfo.InvariantCulture))));
            str.Append("]}");
            return str.ToString();
        }
    }
}
