/*
 * Decodes records from a device's binary data into measurement items bound to the given RawDataV2.
 * Each Get method reads its fields in a fixed order from the reader's current position, so the
 * caller must place the reader on the record, and the read order can't change without matching the
 * device format. The spectrum readers pick a parser for the record version, then pass the result
 * through CorrectIndex, which turns the stored dark-current and reference addresses into positions
 * in addrList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DeviceLib.Unit.GPS;
using DeviceLib.Utils;
using DeviceLib;
namespace SpectraPen.Unit.DataV2
{
    public static class DeviceReader10
    {
        public static FlashData GetFlashData(BinaryReader reader, RawDataV2 rawData)
        {
            byte type = reader.ReadByte();
            // Six 16-bit values follow the type byte. Each is read signed and cast back, which
            // keeps its bit pattern (for example, -1 becomes 65535). The record is 13 bytes.
            ushort light = (ushort)reader.ReadInt16();
            ushort emmission = (ushort)reader.ReadInt16();
            ushort refBackground = (ushort)reader.ReadInt16();
            ushort reference = (ushort)reader.ReadInt16();
            ushort background = (ushort)reader.ReadInt16();
            ushort value = (ushort)reader.ReadInt16();
            return new FlashData((FlashData.FlashType)type, light, emmission, refBackground, reference, background, value, rawData);
        }

        public static TimeData GetTimeData(BinaryReader reader, RawDataV2 rawData)
        {
            //Year (Bit 26-31), Day (Bit 21-25), Hour (Bit 16-20), Month (Bit 12-15), Min (Bit 6-11), Sec (Bit 0-5)
            uint packed = reader.ReadUInt32();
            DateTime time;
            int milisec = 0;
            // Field widths limit the ranges: seconds and minutes 0 to 63, month 0 to 15, hour and
            // day 0 to 31, and year 0 to 63, read as 2000 to 2063.
            int sec = (int)(packed & 0x3f);
            int min = (int)(packed >> 6) & 0x3f;
            int month = (int)(packed >> 12) & 0x0f;
            int hour = (int)(packed >> 16) & 0x1f;
            int day = (int)(packed >> 21) & 0x1f;
            int year = (int)(packed >> 26) & 0x3f;
            try
            {
                time = new DateTime(year + 2000, month, day, hour, min, sec, milisec);
            }
            catch
            {
                // Values that form no valid date, such as month 0 or second 60, are replaced by
                // the local current time rather than failing the read.
                time = DateTime.Now;
            }
            return new TimeData(time, rawData);
        }

        public static SpectrumData GetSpectrumData(BinaryReader reader, FieldID id, List<int> addrList, RawDataV2 rawData)
        {
            SpectrumData spectrum = null;
            // Only these two field ids are handled; any other throws before CorrectIndex runs.
            if (id == FieldID.FID_ScopeSpectrumV0)
            {
                spectrum = ParseScopeTime(reader, rawData);
            }
            else if (id == FieldID.FID_SpectrumV0)
            {
                spectrum = Parse(reader, rawData);
            }
            else
            {
                throw new Exception("Unknown Spectrum type");
            }
            CorrectIndex(spectrum, addrList);
            return spectrum;
        }

        public static SpectrumData GetSpectrumDataV2(BinaryReader reader, FieldID id, List<int> addrList, RawDataV2 rawData)
        {
            // id is not checked here; every record read through this method is parsed with the V2
            // layout.
            SpectrumData spectrum = ParseV2(reader, rawData);
            CorrectIndex(spectrum, addrList);
            return spectrum;
        }

        public static MultiSpectrumData GetSpectrumDataV3(BinaryReader reader, FieldID id, List<int> addrList, RawDataV2 rawData)
        {
            MultiSpectrumData spectrum = ParseV3(reader, rawData);
            CorrectIndex(spectrum, addrList);
            return spectrum;
        }

        public static GpsData GetGpsData(BinaryReader reader, RawDataV2 rawData)
        {
            // Longitude comes first in the record, while GpsData takes latitude first.
            IGpsCoor longitude = reader.ReadUInt32().ToLongitude();
            IGpsCoor latitude = reader.ReadUInt32().ToLatitude();
            return new GpsData(latitude, longitude, rawData);
        }

        static private SpectrumData Parse(BinaryReader reader, RawDataV2 rawData)
        {
            int[] spectrum = new int[256];
            TypeID type = (TypeID)reader.ReadByte();
            // The pen byte is read only to advance past it; integration time is fixed at 0 for
            // this layout.
            byte pen = reader.ReadByte();
            int darkCurrent = reader.ReadInt32();
            int reference = reader.ReadInt32();
            // Always 256 pixel values, giving a record of 522 bytes.
            for (int j = 0; j < 256; j++) spectrum[j] = Util.ReadUInt16(reader);
            return new SpectrumData(type, String.Empty, 0, darkCurrent, reference, spectrum, rawData);
        }

        static private SpectrumData ParseV2(BinaryReader reader, RawDataV2 rawData)
        {
            TypeID type = (TypeID)reader.ReadByte();
            byte reserved = reader.ReadByte();
            int darkCurrent = reader.ReadInt32();
            int reference = reader.ReadInt32();
            int time = reader.ReadInt32(); //microseconds
            // The pixel count comes from the record itself, read as a signed 16-bit value; the
            // record is 16 bytes plus two per pixel.
            int pixels = reader.ReadInt16();

            int[] spectrum = new int[pixels];
            for (int j = 0; j < pixels; j++)
                spectrum[j] = Util.ReadUInt16(reader);
            return new SpectrumData(type, String.Empty, time, darkCurrent, reference, spectrum, rawData);
        }

        static private MultiSpectrumData ParseV3(BinaryReader reader, RawDataV2 rawData)
        {
            TypeID type = (TypeID)reader.ReadByte();
            byte reserved = reader.ReadByte();
            int darkCurrent = reader.ReadInt32();
            int reference = reader.ReadInt32();
            // Dark current and reference are shared by all sensors; each sensor block then carries
            // its own id, time and pixel values.
            byte sensorsCount = reader.ReadByte();
            SensorData[] sensors = new SensorData[sensorsCount];
            for (int i = 0; i < sensorsCount; i++)
            {
                byte sensorId = reader.ReadByte();
                int time = reader.ReadInt32(); //microseconds
                int pixels = reader.ReadInt16();

                int[] spectrum = new int[pixels];
                for (int j = 0; j < pixels; j++)
                    spectrum[j] = Util.ReadUInt16(reader);
                sensors[i] = new SensorData(sensorId, time, spectrum);
            }

            return new MultiSpectrumData(type, String.Empty, darkCurrent, reference, sensors, rawData);
        }

        static private SpectrumData ParseScopeTime(BinaryReader reader, RawDataV2 rawData)
        {
            // Scope records have no pen byte and no reference field; reference is set to 0, which
            // CorrectIndex turns into -1.
            int[] spectrum = new int[256];
            TypeID type = (TypeID)reader.ReadByte();
            int darkCurrent = reader.ReadInt32();
            int time = reader.ReadInt32();
            for (int j = 0; j < 256; j++) spectrum[j] = Util.ReadUInt16(reader);
            return new SpectrumData(type, String.Empty, time, darkCurrent, 0, spectrum, rawData);
        }
        /// <summary>
        /// DarkCurrent and Reference arrive as raw addresses. A 0 means none and becomes -1. Any
        /// other value is replaced by the position of the first matching address in addrList: with
        /// addrList [4096, 8192, 12288], a reference of 8192 becomes 1. An address not in the list
        /// throws.
        /// </summary>
        static private void CorrectIndex(SpectrumData spectrum, List<int> addrList)
        {
            bool found;
            int j;

            if (spectrum.DarkCurrent == 0)
            {
                spectrum.SetDarkCurrent(-1);
            }
            else
            {
                found = false;
                for (j = 0; j < addrList.Count; j++)
                {
                    if (spectrum.DarkCurrent == addrList[j])
                    {
                        spectrum.SetDarkCurrent(j);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    throw new Exception("Unknown address DarkCurrent");
                }
            }

            if (spectrum.Reference == 0)
            {
                spectrum.SetReference(-1);
            }
            else
            {
                found = false;
                for (int i = 0; i < addrList.Count; i++)
                {
                    if (spectrum.Reference == addrList[i])
                    {
                        spectrum.SetReference(i);
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    throw new Exception("Unknown address Reference");
                }
            }
        }
    }
}
