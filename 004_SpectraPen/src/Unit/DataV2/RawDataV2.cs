/*
 * Fills its lists in three ways: the constructor parses device memory, ReadV2 reads its own file
 * format and FromVersion1 converts old files. Each way adds spectra and flashes both to
 * MeasureData and to SpecList or FlashList. MarkSaved snapshots the item set and clears each
 * item's modified flag, and Modified compares against that snapshot, which is why parsing, loading
 * and SaveTo all end by calling it. Wavelength evaluates its polynomial from sconst.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DeviceLib;
using DeviceLib.Utils;
using SpectraPen.Data;

namespace SpectraPen.Unit.DataV2
{
    /// <summary>
    /// Owns every measurement of one download or file. Each Measurement holds its TimeData, one
    /// spectrum or flash item, and the GPS fix and other items that belong to it.
    /// </summary>
    public class RawDataV2
    {
        /// <summary>
        /// Written as a zero-terminated string at the start of every file that SaveTo creates.
        /// </summary>
        private const string Magic = "SpectrapenData2.0";

        private readonly MeasureIndexer measureIndexer = new MeasureIndexer();
        /// <summary>
        /// Holds six polynomial coefficients per sensor, lowest degree first. It stays null until a
        /// constructor argument or the device info supplies it.
        /// </summary>
        private double[] sconst;
        private HashSet<MeasurementItem> savedItems = new HashSet<MeasurementItem>();

        public string DeviceInfo { get; private set; }
        public List<SpectrumData> SpecList { get; } = new List<SpectrumData>();
        public List<FlashData> FlashList { get; } = new List<FlashData>();
        public List<Measurement> MeasureData { get; } = new List<Measurement>();

        /// <summary>
        /// True once an item changed or items were added (an attached GPS fix) since the data was
        /// read or saved.
        /// </summary>
        public bool Modified => !savedItems.SetEquals(MeasureData.SelectMany(m => m.Measurements))
            || MeasureData.Any(m => m.Measurements.Any(i => i.Modified));

        /// <summary>
        /// Parses the device memory: each field starts with a FieldID byte; a time field stamps
        /// the fields after it, each spectrum or flash field starts a measurement, and a GPS field
        /// joins the measurement before it.
        /// </summary>
        public RawDataV2(byte[] data, string deviceInfo, double[] sconst, double[] iconst)
        {
            SetDeviceInfo(deviceInfo);
            // SetDeviceInfo has just taken sconst from the device info; a non-null argument
            // overrides that, and a null one keeps it.
            this.sconst = sconst ?? this.sconst;
            if (data == null)
                return;

            var addresses = new List<int>();
            // Measurements before the first Time field are stamped with the time of parsing.
            var time = DateTime.Now;
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                while (!reader.Eof())
                {
                    // start is the offset of the field's ID byte. Spectrum fields record it in
                    // addresses, which the spectrum readers receive.
                    int start = (int)reader.BaseStream.Position;
                    var id = (FieldID)reader.ReadByte();
                    switch (id)
                    {
                        case FieldID.Time:
                            time = DeviceReader10.GetTimeData(reader, this).Time;
                            break;
                        case FieldID.FID_SpectrumV0:
                        case FieldID.FID_ScopeSpectrumV0:
                            addresses.Add(start);
                            AddMeasurement(time, DeviceReader10.GetSpectrumData(reader, id, addresses, this));
                            break;
                        // Read as a V0 spectrum and then labelled unknown.
                        case FieldID.ReflectanceSpectrum:
                            addresses.Add(start);
                            var reflectance = DeviceReader10.GetSpectrumData(reader, FieldID.FID_SpectrumV0, addresses, this);
                            reflectance.LabelUnknown();
                            AddMeasurement(time, reflectance);
                            break;
                        case FieldID.FID_SpectrumV2:
                            addresses.Add(start);
                            AddMeasurement(time, DeviceReader10.GetSpectrumDataV2(reader, id, addresses, this));
                            break;
                        case FieldID.FID_SpectrumV3:
                            addresses.Add(start);
                            AddMeasurement(time, DeviceReader10.GetSpectrumDataV3(reader, id, addresses, this));
                            break;
                        case FieldID.Gps:
                            var gps = DeviceReader10.GetGpsData(reader, this);
                            // A GPS field joins the most recent measurement; one that comes before
                            // any measurement is dropped.
                            MeasureData.LastOrDefault()?.Measurements.Add(gps);
                            break;
                        case FieldID.Flash:
                            AddMeasurement(time, DeviceReader10.GetFlashData(reader, this));
                            break;
                        // End is skipped and parsing goes on; only the end of the stream stops the
                        // loop.
                        case FieldID.End:
                            break;
                        default:
                            // Any other ID aborts the whole parse, since the length of its field
                            // is unknown.
                            throw new Exception("Unknown ID");
                    }
                }
            }
            // Freshly parsed data therefore counts as unmodified.
            MarkSaved();
        }

        /// <summary>
        /// Reads a file that SaveTo wrote ("SpectrapenData2.0"), or a version 1 file through
        /// RawData; anything else is refused.
        /// </summary>
        internal static RawDataV2 Load(string file)
        {
            string magic;
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                try
                {
                    // A version 2 file begins with 'S', the first byte of its zero-terminated
                    // magic. Otherwise the first byte is taken as a length, and that many ASCII
                    // bytes make up the magic tested for version 1.
                    byte first = reader.ReadByte();
                    magic = first == 'S' ? (char)first + ReadString(reader) : Encoding.ASCII.GetString(reader.ReadBytes(first));
                }
                catch (Exception)
                {
                    // A file too short or without a terminator gets an empty magic and is refused
                    // below.
                    magic = string.Empty;
                }
                if (magic == Magic)
                {
                    var data = new RawDataV2(null, null, null, null);
                    // ReadV2 must run while the reader is still open, positioned right after the
                    // magic.
                    data.ReadV2(reader);
                    return data;
                }
            }
            if (!magic.Contains("SpectroPen Data"))
                throw new Exception(string.Format("This {0} is not a file with data for SpectraPen", file));
            // The version 1 reader opens the file again by itself, after this reader has been
            // closed.
            return FromVersion1(file);
        }

        private static RawDataV2 FromVersion1(string file)
        {
            var old = new RawData(null);
            old.LoadFrom(file);
            // With null data the constructor only takes the device info and constants and parses
            // nothing.
            var data = new RawDataV2(null, old.DeviceInfo, old.SConst, old.IConst);
            foreach (var spectrum in old.MeasureData)
            {
                data.AddMeasurement(spectrum.Time, new SpectrumData((TypeID)spectrum.ID, spectrum.Name, spectrum.IntegrationTime,
                    spectrum.DarkCurrent, spectrum.Reference, spectrum.Data.Select(v => (int)v).ToArray(), data));
                // AddGps attaches to the last measurement, so it must follow the AddMeasurement
                // just above it.
                data.AddGps(spectrum.Gps);
            }
            // A null flash list counts as empty.
            foreach (var flash in old.FlashData ?? new List<FlashMeasure>())
            {
                data.AddMeasurement(flash.Time, new FlashData((FlashData.FlashType)flash.Type, flash.Light, flash.Emission,
                    flash.RefBackground, flash.Reference, flash.Background, flash.Value, data));
                data.AddGps(flash.Gps);
            }
            data.MarkSaved();
            return data;
        }

        private void AddGps(DeviceLib.Unit.GPS.GpsItem gps)
        {
            // Last would throw on an empty list; both callers invoke this right after adding a
            // measurement.
            if (gps != null)
                MeasureData.Last().Measurements.Add(new GpsData(gps.Latitude, gps.Longitude, this));
        }

        /// <summary>
        /// Reads the records of a "SpectrapenData2.0" stream after its magic: 0 device info, 1 a
        /// new measurement, then the items as their ToBinary wrote them.
        /// </summary>
        private void ReadV2(BinaryReader reader)
        {
            // Item records that come before the first record 1 are refused.
            Measurement current = null;
            while (!reader.Eof())
            {
                // Record IDs here are 4-byte ints, unlike the 1-byte FieldIDs of device memory.
                int id = reader.ReadInt32();
                MeasurementItem item = null;
                switch (id)
                {
                    case 0:
                        SetDeviceInfo(ReadString(reader));
                        break;
                    case 1:
                        current = new Measurement();
                        MeasureData.Add(current);
                        break;
                    case 2:
                        item = new TimeData(DateTime.FromBinary(reader.ReadInt64()), this);
                        break;
                    case 3:
                        var type = (TypeID)reader.ReadInt32();
                        string name = ReadString(reader);
                        int integrationTime = reader.ReadInt32();
                        int dark = reader.ReadInt32();
                        int reference = reader.ReadInt32();
                        item = new SpectrumData(type, name, integrationTime, dark, reference, ReadInts(reader, reader.ReadInt32()), this);
                        break;
                    case 4:
                        double latitude = reader.ReadDouble();
                        item = new GpsData(latitude, reader.ReadDouble(), this);
                        break;
                    case 5:
                        // The temperature is read only to skip its four bytes; no item is kept for
                        // it.
                        reader.ReadSingle(); // temperature
                        break;
                    case 6:
                        // C# evaluates arguments left to right, so the three floats are passed in
                        // the order they are stored.
                        item = new AccelerometerData(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), this);
                        break;
                    case 7:
                        var multiType = (TypeID)reader.ReadInt32();
                        string multiName = ReadString(reader);
                        int multiDark = reader.ReadInt32();
                        int multiReference = reader.ReadInt32();
                        var sensors = new SensorData[reader.ReadInt32()];
                        for (int i = 0; i < sensors.Length; i++)
                            sensors[i] = new SensorData(reader.ReadByte(), reader.ReadInt32(), ReadInts(reader, reader.ReadInt32()));
                        item = new MultiSpectrumData(multiType, multiName, multiDark, multiReference, sensors, this);
                        break;
                    case 100:
                        // Flash records are read with the same reader used for device memory.
                        item = DeviceReader10.GetFlashData(reader, this);
                        break;
                    default:
                        throw new InvalidDataException("Unknown record " + id);
                }
                // Records 0, 1 and 5 produce no item.
                if (item == null)
                    continue;
                if (current == null)
                    throw new InvalidDataException("Record " + id + " outside a measurement");
                current.Measurements.Add(item);
                // Spectra and flashes are also added to their own lists, just as AddMeasurement
                // does.
                if (item is SpectrumData spectrum)
                    SpecList.Add(spectrum);
                if (item is FlashData flash)
                    FlashList.Add(flash);
            }
            MarkSaved();
        }

        private static int[] ReadInts(BinaryReader reader, int count)
        {
            // The count must fit in what is left of the stream, so a corrupt length fails before
            // anything is allocated; with 1000 bytes left, at most 250 ints are allowed.
            if (count < 0 || count > (reader.BaseStream.Length - reader.BaseStream.Position) / sizeof(int))
                throw new InvalidDataException("Data length exceeds the remaining file size.");
            var values = new int[count];
            for (int i = 0; i < count; i++)
                values[i] = reader.ReadInt32();
            return values;
        }

        private void AddMeasurement(DateTime time, MeasurementItem item)
        {
            // A measurement built here always holds its TimeData first and its item second.
            var measurement = new Measurement();
            measurement.Measurements.Add(new TimeData(time, this));
            measurement.Measurements.Add(item);
            MeasureData.Add(measurement);
            if (item is SpectrumData spectrum)
                SpecList.Add(spectrum);
            if (item is FlashData flash)
                FlashList.Add(flash);
        }

        /// <summary>
        /// The device info passes through Config, which writes it as plain JSON and gives the
        /// wavelength constants.
        /// </summary>
        private void SetDeviceInfo(string deviceInfo)
        {
            DeviceInfo = deviceInfo;
            if (string.IsNullOrEmpty(deviceInfo))
                return;
            var config = new Config();
            config.Deserialize(deviceInfo);
            // Config's output replaces the text that was passed in, so DeviceInfo can differ from
            // the argument.
            DeviceInfo = config.Serialize();
            // Device info without sconst leaves the current constants in place.
            sconst = config.device.sconst ?? sconst;
        }

        /// <summary>
        /// Writes the "SpectrapenData2.0" stream: the magic, record 0 with the device info, then
        /// per measurement a 1 marker and each item's record.
        /// </summary>
        public void SaveTo(string file)
        {
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                WriteString(writer, Magic);
                // Writes the Int32 record ID 0 that ReadV2 expects before the device info; null
                // device info is written as an empty string.
                writer.Write(0);
                WriteString(writer, DeviceInfo);
                foreach (var measurement in MeasureData)
                {
                    writer.Write(1);
                    // Each item writes its own record ID and fields, in the order the measurement
                    // holds them.
                    foreach (var item in measurement.Measurements)
                        item.ToBinary(writer);
                }
            }
            MarkSaved();
        }

        private void MarkSaved()
        {
            foreach (var measurement in MeasureData)
                measurement.Measurements.ForEach(i => i.ResetModified());
            // The snapshot that Modified compares the current items against.
            savedItems = new HashSet<MeasurementItem>(MeasureData.SelectMany(m => m.Measurements));
        }

        public string ToJSON() => JsonWriter.ToJSON(this);

        /// <summary>
        /// Fifth-degree polynomial of the pixel with the six wavelength constants of the sensor.
        /// </summary>
        public double Wavelength(int sensor, int pixel)
        {
            // Horner's rule over coefficients c0 to c5 at sconst[sensor*6] onwards: with c0 = 300,
            // c1 = 0.5 and the rest 0, pixel 100 gives 0.5 × 100 + 300 = 350. Sensor 1 uses
            // sconst[6] to sconst[11].
            double wave = 0;
            for (int i = 5; i >= 0; i--)
                wave = wave * pixel + sconst[sensor * 6 + i];
            return wave;
        }

        public double Wavelength(int pixel) => Wavelength(0, pixel);

        public IReadOnlyList<SpectrumData> GetAllSpectrums() => SpecList;

        public Measurement GetMeasurementByItem(MeasurementItem item) => MeasureData.FirstOrDefault(m => m.Measurements.Contains(item));

        public int GetMeasureIndex(SpectrumData s) => measureIndexer.GetIndex(s);

        /// <summary>
        /// The text as UTF-8 bytes ended by a 0 byte.
        /// </summary>
        public static void WriteString(BinaryWriter writer, string s)
        {
            // Null is written as a lone terminator and reads back as an empty string. A text that
            // contains a NUL character would be cut short on reading.
            writer.Write(Encoding.UTF8.GetBytes(s ?? string.Empty));
            writer.Write((byte)0);
        }

        public static string ReadString(BinaryReader reader)
        {
            var bytes = new List<byte>();
            // Reads up to and including the 0 byte. Reaching the end of the stream first throws
            // EndOfStreamException, which Load catches.
            for (byte b = reader.ReadByte(); b != 0; b = reader.ReadByte())
                bytes.Add(b);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
