/*
 * Holds one set of SpectraPen measurements (spectra, flash readings, GPS fixes, and per-spectrum
 * description and index lists) and moves it between memory, JSON and binary files. Parse decodes a
 * device byte stream. LoadFrom reads a header to choose between the version 1 section layout and
 * the version 2 tagged-record layout, while SaveTo always writes version 2. Parse, the version 1
 * loader and AddGPS call GpsConnect to attach the GPS fix nearest in time. Wavelength and
 * CalibIrradiance turn pixel indices into calibrated values through the SConst and IConst
 * polynomials.
 */
using log4net;
using DeviceLib;
using DeviceLib.Unit.GPS;
using SpectraPen.Unit;
using SpectraPen.Unit.DataV2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Math = System.Math;
using DeviceLib.Utils;

namespace SpectraPen.Data
{
    /// <summary>
    /// Description and Index are lists parallel to MeasureData, where entry i belongs to spectrum
    /// i. Every loader rebuilds both lists at MeasureData's size.
    /// </summary>
    [Obsolete("RawData class was replaced with RawDataV2 which support SpectrapenData V1 and V2",false)]
    public class RawData
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Constants of spectrum.
        /// </summary>
        public double[] SConst = new double[] { 0.0, 1, 0.0, 0.0, 0.0, 0.0 };

        /// <summary>
        /// Constants of irradiance.
        /// </summary>
        public double[] IConst = new double[] { 0.00066749, -0.063284, 0.0019865, -3.1659e-05, 2.7552e-07, -1.3186e-09, 3.2679e-12, -3.2824e-15 };

        /// <summary>
        /// List of measured spectrum.
        /// </summary>
        public List<Spectrum> MeasureData;

        /// <summary>
        /// Device info.
        /// </summary>
        public string DeviceInfo;

        /// <summary>
        /// List of measured flash data.
        /// </summary>
        public List<FlashMeasure> FlashData;

        /// <summary>
        /// GPS data.
        /// </summary>
        public GpsList Gps = new GpsList();

        /// <summary>
        /// Description of spectrum(s).
        /// </summary>
        public List<string> Description;
        /// <summary>
        /// A null entry means the spectrum has no index; binary files store that as int.MinValue.
        /// </summary>
        public List<int?> Index;
        /// <summary>
        /// Separated component for removing individual spectrum.
        /// </summary>
        private RawDataGarbageCollector gc;

        /// <summary>
        /// Detected from the header string at the start of a stored file; Unknown is only the
        /// starting value before detection.
        /// </summary>
        private enum SpectraPenDataVersion
        {
            Unknown = 0,
            Version1 = 1,
            Version2 = 2,
            Version3 = 3
        }

        /// <summary>
        /// With null data the lists stay unset until LoadFrom fills them. The collector is created
        /// in both cases, after any parsing.
        /// </summary>
        public RawData(byte[] data)
        {
            if (data != null)
            {
                Parse(data);
            }

            gc = new RawDataGarbageCollector(this);
        }

        /// <summary>
        /// Fifth-degree polynomial in the pixel index with coefficients SConst[0..5], evaluated in
        /// double arithmetic. The default coefficients {0, 1, 0, 0, 0, 0} map pixel 10 to 10.0.
        /// SConst needs at least six entries.
        /// </summary>
        public double Wavelength(int index)
        {
            return SConst[0] + SConst[1] * index + SConst[2] * index * index + SConst[3] * index * index * index + SConst[4] * index * index * index * index + SConst[5] * index * index * index * index * index;
        }

        /// <summary>
        /// Remove spectrum from list.
        /// </summary>
        /// <param name="index">Index of spectrum</param>
        public void RemoveSpectrum(int index)
        {
            // Removal is delegated to the RawDataGarbageCollector created in the constructor.
            gc.RemoveSpectrum(index);
        }

        /// <summary>
        /// Remove spectrum from list.
        /// </summary>
        /// <param name="spectrum">Spectrum</param>
        public void RemoveSpectrum(Spectrum spectrum)
        {
            // Same delegation as the index overload, keyed by the spectrum object instead.
            gc.RemoveSpectrum(spectrum);
        }

        /// <summary>
        /// IConst[0] is both the constant term and a factor on every higher term: result = c0 +
        /// c0·(c1·n + c2·n² + …). At index 0 every power term vanishes and the result is IConst[0].
        /// At index 1 the result is c0·(1 + c1 + … + c7) with the default eight coefficients.
        /// </summary>
        public double CalibIrradiance(int index)
        {
            double irradiance = IConst[0];
            for (int i = 1; i < IConst.Length; i++)
            {
                irradiance += IConst[0] * IConst[i] * index.Pow(i);
            }

            return irradiance;
        }

        /// <summary>
        /// Wavelengths for pixels 0 to size-1; a size of 0 gives an empty array.
        /// </summary>
        public double[] WaveToArray(int size)
        {
            double[] wave = new double[size];
            for (int i = 0; i < size; i++)
                wave[i] = Wavelength(i);
            return wave;
        }

        /// <summary>
        /// Builds the JSON by hand. The last character of DeviceInfo is dropped so the wavelength,
        /// spectrum and flash members can be appended, and the closing "]}" ends the object again.
        /// DeviceInfo must be a non-empty string here, or Substring throws.
        /// </summary>
        public string ToJSON()
        {

            string outJson = DeviceInfo.Substring(0, DeviceInfo.Length - 1) + ",";

            // Always 256 wavelengths, rounded to whole numbers, whatever the length of the stored
            // spectra.
            int[] wave = new int[256];
            for (int i = 0; i < 256; i++) wave[i] = (int)Math.Round(Wavelength(i));
            outJson += "\"wavelength\":" + Newtonsoft.Json.JsonConvert.SerializeObject(wave) + ",";

            outJson += "\"spectrum\":[";
            
            bool firstGo = true;
            foreach (Spectrum spec in MeasureData)
            {
                // Only reflectance and absorbance spectra go into the array; other types are
                // skipped.
                if (spec.ID != Spectrum.TypeID.Reflectance && spec.ID != Spectrum.TypeID.Absorbance)
                    continue;
                // firstGo puts a comma before every element except the first.
                if (!firstGo)
                {
                    outJson += ",";
                }
                else
                {
                    firstGo = false;
                }
                outJson += spec.ToJSON(MeasureData);
            }

            outJson += "],";

            outJson += "\"flashdata\":[";

            firstGo = true;
            // Flash records follow the same comma rule.
            foreach (var flash in FlashData)
            {
                if (!firstGo)
                {
                    outJson += ",";
                }
                else
                {
                    firstGo = false;
                }
                outJson += flash.ToJSON();
            }

            outJson += "]}";

            return outJson;
        }

        /// <summary>
        /// Always writes the version 2 layout. That is the magic string and record 0 with device
        /// info, then for each spectrum record 1, record 2 with the time, an optional GPS record
        /// and the spectrum itself. LoadFromVer20 reads these records back; flash data,
        /// descriptions and index values are not written.
        /// </summary>
        public void SaveTo(string file)
        {
            Stream stream = File.Create(file);
            // Disposing the writer also closes the file stream from File.Create.
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // GetDataVersion compares this exact string to recognize version 2.
                RawDataV2.WriteString(writer, "SpectrapenData2.0"); //version
                // Record id 0; the reader expects device info right after it.
                writer.Write(0);//header
                RawDataV2.WriteString(writer, DeviceInfo); //append device info

                foreach (var spectrum in MeasureData)
                {
                    // On load, id 1 stores the spectrum assembled since the previous id 1, so each
                    // spectrum's records must follow its own start marker.
                    writer.Write(1); //spectrum start
                    // The time must come before the spectrum and GPS records, which the reader
                    // stamps with the latest time read.
                    writer.Write(2);//append time
                    writer.Write(spectrum.Time.ToBinary());

                    // Spectra without a GPS fix get no GPS record.
                    if (spectrum.Gps != null)
                    {
                        GpsData gps = new GpsData(spectrum.Gps.Latitude, spectrum.Gps.Longitude,null);
                        gps.ToBinary(writer); //append gps
                    }

                    //save spectrum as it is
                    SpectrumData spectrumV2 = new SpectrumData(
                        (TypeID)spectrum.ID,
                        spectrum.Name,
                        spectrum.IntegrationTime,
                        spectrum.DarkCurrent,
                        spectrum.Reference,
                        ConvertToV2Array(spectrum.Data),null);
                    spectrumV2.ToBinary(writer);
                }
            }
        }
        /// <summary>
        /// Convert array from ushort to int array
        /// </summary>
        /// <param name="array">ushort array</param>
        /// <returns>Int array</returns>
        private int[] ConvertToV2Array(ushort[] array)
        {
            // Widening copy: every ushort value from 0 to 65535 fits in an int unchanged.
            int[] values = new int[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                values[i] = array[i];
            }

            return values;
        }
        /// <summary>
        /// Null descriptions are written as empty strings, in the length-prefixed form that
        /// ReadDescriptions reads back with ReadString.
        /// </summary>
        private void WriteDescriptions(BinaryWriter writer)
        {

            for (int i = 0; i < Description.Count; i++)
            {
                string txt = (Description[i] != null) ? Description[i] : string.Empty;
                writer.Write(txt);
            }
        }
        /// <summary>
        /// Null index entries become int.MinValue, the value that ReadIndex maps back to null.
        /// </summary>
        private void WriteIndex(BinaryWriter writer)
        {
            for (int i = 0; i < Index.Count; i++)
            {
                int ind = (Index[i].HasValue) ? Index[i].Value : int.MinValue;
                writer.Write(ind);
            }
        }

        /// <summary>
        /// Returns true as soon as any spectrum has an index; an empty or all-null list gives
        /// false.
        /// </summary>
        public bool CheckIndex()
        {
            for (int i = 0; i < Index.Count; i++)
            {
                if (Index[i].HasValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first byte decides how the header is read. Version 1 files start with a
        /// length-prefixed string, so for "SpectroPen Data" the byte is 15 and the next 15 bytes
        /// form the header. A first byte of 83 is taken as the character 'S', and the rest is read
        /// with RawDataV2.ReadString, matching what SaveTo writes through RawDataV2.WriteString.
        /// </summary>
        private SpectraPenDataVersion GetDataVersion(BinaryReader reader)
        {
            string magicBytes = string.Empty;

            byte firstByte = reader.ReadByte(); //ReadString reads first byte as length of string
            if (firstByte == 83)//"S"
            {
                magicBytes = $"{(char)firstByte}{RawDataV2.ReadString(reader)}";
            }
            else
            {
                magicBytes = Encoding.ASCII.GetString(reader.ReadBytes(firstByte));
            }

            // Version 1 is matched by containment, versions 2 and 3 only by exact string. Anything
            // else throws, which LoadFrom reports as not being a SpectraPen file.
            if (magicBytes.Contains("SpectroPen Data"))
            {
                return SpectraPenDataVersion.Version1;
            }

            if (magicBytes == "SpectrapenData2.0")
            {
                return SpectraPenDataVersion.Version2;
            }else if (magicBytes == "SpectrapenData3.0")
            {
                return SpectraPenDataVersion.Version3;
            }

            throw new Exception();
        }

        /// <summary>
        /// A missing file makes File.Open throw before detection. The reader stays positioned after
        /// the header, so each loader continues from there.
        /// </summary>
        public void LoadFrom(string file)
        {
            using (BinaryReader reader = new BinaryReader(File.Open(file, FileMode.Open)))
            {
                SpectraPenDataVersion version = SpectraPenDataVersion.Unknown;

                try
                {
                    version = GetDataVersion(reader);
                }
                catch
                {
                    throw new Exception(string.Format("This {0} is not a file with data for SpectraPen", file));
                }

                if (version == SpectraPenDataVersion.Version1)
                    LoadFromVer10(reader);
                
                if (version == SpectraPenDataVersion.Version2)
                    LoadFromVer20(reader);

                // Version 3 is recognized only so it can be rejected with its own message.
                if (version == SpectraPenDataVersion.Version3)
                    throw new Exception(string.Format("This {0} is a version 3 file, which this program can't read", file));
                
            }
        }

        /// <summary>
        /// Reads sections in a fixed order: the spectrum list, six SConst values, then device info
        /// with flash data, GPS, descriptions and index. Everything after SConst is read only when
        /// Eof reports more data, so shorter files still load. GpsConnect runs last, once spectra,
        /// flashes and GPS are all in place.
        /// </summary>
        private void LoadFromVer10(BinaryReader reader)
        {
            MeasureData = null;

            ReadSpectrumData(reader);
            ReadSConst(reader);
            if (!reader.Eof())
            {
                ReadDeviceInfo(reader);
                ReadFlashData(reader);
            }

            if (!reader.Eof())
            {
                Gps.Read(reader);
            }

            // Description and Index are created at full size with nulls before reading, so a file
            // that ends early still leaves lists parallel to MeasureData.
            Description = new List<string>(new string[MeasureData.Count]);
            if (!reader.Eof())
            {
                ReadDescriptions(reader);
            }

            Index = new List<int?>(new int?[MeasureData.Count]);
            if (!reader.Eof())
            {
                ReadIndex(reader);
            }

            GpsConnect();
        }

        /// <summary>
        /// Reverses DateTime.ToBinary, the form that SaveTo writes.
        /// </summary>
        private DateTime ReadTime(BinaryReader reader)
        {
            long datetime = reader.ReadInt64();
            return DateTime.FromBinary(datetime);
        }

        /// <summary>
        /// Device info is round-tripped through Config, so DeviceInfo ends up holding the
        /// re-serialized form. Both calibration arrays come from the config, unlike the version 1
        /// reader, which takes only IConst. Empty device info throws.
        /// </summary>
        private void ReadDeviceInfoV2(BinaryReader reader)
        {
            DeviceInfo = RawDataV2.ReadString(reader);

            Config config = new Config();
            if (string.IsNullOrEmpty(DeviceInfo))
            {
                throw new ArgumentNullException("DeviceInfo.\nDevice info is null or empty!");
            }
            config.Deserialize(DeviceInfo);
            DeviceInfo = config.Serialize();

            this.IConst = config.device.iconst;
            this.SConst = config.device.sconst;
        }

        /// <summary>
        /// Reads tagged records until the stream ends, each starting with an int32 id. Time and GPS
        /// records set state that later records use, and a spectrum record only becomes pending. An
        /// id 1 or the end of the stream stores the pending spectrum with the pending GPS. Index is
        /// numbered 1..N, descriptions start empty, and flash data is left as it was.
        /// </summary>
        private void LoadFromVer20(BinaryReader reader)
        {
            DateTime time = default(DateTime);
            MeasureData = new List<Spectrum>();

            Spectrum pendingSpectrum = null;
            GpsItem pendingGps = null;

            while (!reader.Eof())
            {
                int id = reader.ReadInt32();
                switch (id)
                {
                    case 0x0:

                        ReadDeviceInfoV2(reader);
                        break;
                    // With no pending spectrum, as at the first marker, the marker does nothing. A
                    // GPS fix read in a block without a spectrum is not cleared here, so it
                    // attaches to the next stored spectrum.
                    case 0x1:
                        if (pendingSpectrum != null)
                        {
                            StoreSpectrum(pendingSpectrum, pendingGps);
                            pendingSpectrum = null;
                            pendingGps = null;
                        }
                        break;

                    case 0x2:
                        time = ReadTime(reader);
                        break;

                    case 0x3:
                        // The type is stored as an int32 and cut to a byte; values not defined in
                        // Spectrum.TypeID load as Unknown.
                        byte typeAsByte = (byte)reader.ReadInt32();
                        Spectrum.TypeID type = Spectrum.TypeID.Unknown;
                        if (Enum.IsDefined(typeof(Spectrum.TypeID), typeAsByte))
                        {
                            type = (Spectrum.TypeID)typeAsByte;
                        }

                        string name = RawDataV2.ReadString(reader);
                        int integrationTime = reader.ReadInt32();
                        int darkCurrent = reader.ReadInt32();
                        int reference = reader.ReadInt32();
                        int dataLength = reader.ReadInt32();
                        // Each sample takes four bytes, so the count can't exceed the remaining
                        // bytes divided by 4; for example, 1000 bytes left allow at most 250
                        // samples. This keeps a corrupt length from forcing a huge allocation.
                        if (dataLength < 0 || dataLength > (reader.BaseStream.Length - reader.BaseStream.Position) / sizeof(int))
                        {
                            throw new InvalidDataException("Spectrum data length exceeds the remaining file size.");
                        }
                        ushort[] data = new ushort[dataLength];
                        for (int i = 0; i < dataLength; i++)
                        {
                            // Samples are narrowed to ushort, so values above 65535 wrap: 70000
                            // becomes 4464.
                            data[i] = (ushort)reader.ReadInt32();
                        }
                        // The spectrum takes its time from the latest time record, or
                        // default(DateTime) if none came first.
                        pendingSpectrum = new Spectrum(time, type, name, (ushort)integrationTime, darkCurrent, reference, data.ToArray());
                        break;

                    case 0x4://gps
                        double latitude = reader.ReadDouble();
                        double longitude = reader.ReadDouble();
                        // The fix is both added to the shared Gps list and held for the pending
                        // spectrum; it carries the latest time read.
                        pendingGps = new GpsItem(time, Garmin.ToLongitude(longitude), Garmin.ToLatitude(latitude));
                        Gps.Add(pendingGps);
                        break;
                    // Temperature and power records are read only to move past their payload; the
                    // values are discarded.
                    case 0x5://temperature
                        float temperature = reader.ReadSingle();
                        break;
                    case 0x6://power 
                        float temper = reader.ReadSingle();
                        float light = reader.ReadSingle();
                        float battery = reader.ReadSingle();
                        break;
                    // Unknown ids read no payload, so the next four bytes are taken as the next
                    // id.
                    default:
                        break;
                }
            }

            if (pendingSpectrum != null)
            {
                StoreSpectrum(pendingSpectrum, pendingGps);
            }

            // Both lists are rebuilt at the final spectrum count.
            Index = new List<int?>(new int?[MeasureData.Count]);
            Description = new List<string>(new string[MeasureData.Count]);
            ReadIndexV20();
        }

        /// <summary>
        /// Numbers spectra from 1 in load order, so three spectra get 1, 2 and 3. Index must
        /// already hold MeasureData.Count entries.
        /// </summary>
        private void ReadIndexV20()
        {
            int count = MeasureData.Count;
            if (count > 0)
            {
                for (int i = 1; i <= count; i++)
                {
                    Index[i - 1] = i;
                }
            }
        }

        /// <summary>
        /// A null fix leaves any GPS already on the spectrum in place.
        /// </summary>
        private void StoreSpectrum(Spectrum spectrum, GpsItem gps)
        {
            if (gps != null)
            {
                spectrum.Gps = gps;
            }

            MeasureData.Add(spectrum);
        }

        /// <summary>
        /// Reads one length-prefixed string per spectrum, in MeasureData order, written over the
        /// null placeholders.
        /// </summary>
        private void ReadDescriptions(BinaryReader reader)
        {
            int count = MeasureData.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    Description[i] = reader.ReadString();
                }
            }
        }

        /// <summary>
        /// int.MinValue marks a missing index and loads as null.
        /// </summary>
        private void ReadIndex(BinaryReader reader)
        {
            int count = MeasureData.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int index = reader.ReadInt32();
                    if (index == int.MinValue)
                    {
                        Index[i] = null;
                    }
                    else
                    {
                        Index[i] = index;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each flash, and then each spectrum, the GPS fix that FindNearest returns for its
        /// time, overwriting previous fixes even with null. Nothing changes when there are no
        /// fixes. The return value counts non-null matches over both lists; for example, 3 matched
        /// flashes and 2 matched spectra give 5.
        /// </summary>
        private int GpsConnect()
        {
            int connected = 0;
            if (FlashData != null && Gps.Count > 0)
            {
                foreach (FlashMeasure flash in FlashData)
                {
                    GpsItem closest = Gps.FindNearest(flash.Time);
                    if (closest != null)
                    {
                        connected++;
                        log.InfoFormat("time:{0} time:{1} gps:{2}", flash.Time, closest.Time, closest);
                    }
                    flash.Gps = closest;
                }
            }

            if (MeasureData != null && Gps.Count > 0)
            {
                foreach (Spectrum spec in MeasureData)
                {
                    GpsItem closest = Gps.FindNearest(spec.Time);
                    if (closest != null)
                    {
                        connected++;
                        log.InfoFormat("time:{0} time:{1} gps:{2}", spec.Time, closest.Time, closest);
                    }
                    spec.Gps = closest;
                }
            }

            return connected;
        }

        /// <summary>
        /// Decodes the device byte stream, where each field starts with a FieldID byte. A Time
        /// field sets the time stamped on every later spectrum, flash and GPS field, starting from
        /// DateTime.Now when none came first. An unrecognized id throws and aborts parsing.
        /// </summary>
        private void Parse(byte[] data)
        {
            MemoryStream memory = new MemoryStream(data);

            DateTime time = DateTime.Now;

            List<int> offsetList = new List<int>();
            List<Spectrum> measureData = new List<Spectrum>();
            List<FlashMeasure> flashData = new List<FlashMeasure>();

            using (BinaryReader reader = new BinaryReader(memory))
            {
                // The loop runs until PeekChar reports no more data; an End field is skipped and
                // doesn't stop it.
                while (reader.PeekChar() != -1)
                {
                    FieldID id = (FieldID)(reader.ReadByte());
                    switch (id)
                    {
                        case FieldID.Time:
                            time = ParseTime(reader);
                            break;
                        case FieldID.AbsorbanceSpectrum:
                            // Position minus one is the offset of the id byte just read; the
                            // growing offset list is handed to each spectrum.
                            offsetList.Add((int)(reader.BaseStream.Position - 1));
                            Spectrum measure = new Spectrum(time, reader, offsetList);
                            measureData.Add(measure);
                            break;
                        case FieldID.Flash:
                            FlashMeasure flash = new FlashMeasure(time, reader);
                            flashData.Add(flash);
                            break;
                        case FieldID.ReflectanceSpectrum:
                            offsetList.Add((int)(reader.BaseStream.Position - 1));
                            Spectrum reflectanceData = new Spectrum(time, reader, offsetList, Spectrum.TypeID.Unknown);
                            measureData.Add(reflectanceData);
                            break;
                        case FieldID.Gps:
                            GpsItem gps = new GpsItem(time, reader);
                            Gps.Add(gps);
                            break;
                        case FieldID.End:
                            break;
                        default:
                            throw new Exception("Unknown ID");
                    }
                }
            }

            // The lists are assigned only after the whole stream has been parsed. GPS is then
            // linked, and Description and Index are sized to the spectrum count.
            MeasureData = measureData;
            FlashData = flashData;
            GpsConnect();
            Description = new List<string>(new string[MeasureData.Count]);
            Index = new List<int?>(new int?[MeasureData.Count]);
        }

        /// <summary>
        /// Packed 32-bit stamp: bits 0–5 hold seconds, 6–11 minutes, 12–15 month, 16–20 hour, 21–25
        /// day and 26–31 the year after 2000, so a year field of 24 decodes to 2024. A field
        /// combination that DateTime rejects, such as month 0 or seconds 60–63, gives DateTime.Now
        /// instead of throwing.
        /// </summary>
        private DateTime ParseTime(BinaryReader reader)
        {
            uint combined = reader.ReadUInt32();
            int milliseconds = 0;
            int seconds = (int)(combined & 0x3F);
            int minutes = (int)((combined >> 6) & 0x3F);
            int month = (int)((combined >> 12) & 0xF);
            int hours = (int)((combined >> 16) & 0x1F);
            int day = (int)((combined >> 21) & 0x1F);
            int year = (int)((combined >> 26) & 0x3F);
            try
            {
                return new DateTime(2000 + year, month, day, hours, minutes, seconds, milliseconds);
            }
            catch
            {
                return DateTime.Now;
            }
        }


        /// <summary>
        /// Writes magic bytes. Used for verification of the file.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteID(BinaryWriter writer)
        {
            // BinaryWriter prefixes the string with its length, here the single byte 15, which
            // GetDataVersion and CheckID rely on.
            writer.Write("SpectroPen Data");
        }

        /// <summary>
        /// Writes Sconstant to binary writer.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteSConst(BinaryWriter writer)
        {
            // ReadSConst expects exactly six values back.
            foreach (double it in SConst)
                writer.Write(it);
        }

        /// <summary>
        /// Writes measured data to binary writer.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteSpectrumData(BinaryWriter writer)
        {
            // Writes the count first, then each spectrum, the layout that ReadSpectrumData reads.
            int count = MeasureData.Count;
            writer.Write(count);
            foreach (Spectrum m in MeasureData)
                m.SaveTo(writer);
        }

        private void WriteDeviceInfo(BinaryWriter writer)
        {
            // Length-prefixed string, read back by ReadDeviceInfo.
            writer.Write(DeviceInfo);
        }

        private void WriteFlashData(BinaryWriter writer)
        {
            // Writes the count first, then each flash as time plus data, matching ReadFlashData.
            int count = FlashData.Count;
            writer.Write(count);
            foreach (FlashMeasure flash in FlashData)
                flash.SaveTo(writer);
        }

        private bool CheckID(BinaryReader reader)
        {
            string id = reader.ReadString();
            return id == "SpectroPen Data";
        }

        /// <summary>
        /// Fills the existing array in place, so SConst must have at least six entries. Any
        /// failure, such as the stream ending mid-read, replaces the array with the identity
        /// defaults, which map each pixel to its own index.
        /// </summary>
        private void ReadSConst(BinaryReader reader)
        {
            try
            {
                for (int i = 0; i < 6; i++)
                    SConst[i] = reader.ReadDouble();
            }
            catch
            {
                SConst = new double[] { 0.0, 1, 0.0, 0.0, 0.0, 0.0 };
            }
        }

        /// <summary>
        /// Reads a count, then that many spectra; a count of 0 or below gives an empty list.
        /// </summary>
        private void ReadSpectrumData(BinaryReader reader)
        {
            List<Spectrum> list = new List<Spectrum>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Spectrum m = new Spectrum();
                m.LoadFrom(reader);
                list.Add(m);
            }

            MeasureData = list;
        }

        /// <summary>
        /// Version 1 device info is a BinaryWriter string. It is normalized through Config and
        /// updates only IConst, since SConst was read from its own section.
        /// </summary>
        private void ReadDeviceInfo(BinaryReader reader)
        {
            DeviceInfo = reader.ReadString();
            log.Info(DeviceInfo);

            Config config = new Config();
            if (string.IsNullOrEmpty(DeviceInfo))
            {
                throw new ArgumentNullException("DeviceInfo.\nDevice info is null or empty!");
            }
            config.Deserialize(DeviceInfo);
            DeviceInfo = config.Serialize();
            IConst = config.device.iconst;

            log.Info(DeviceInfo);
        }

        /// <summary>
        /// Reads a count, then that many flash records, each as time plus data.
        /// </summary>
        private void ReadFlashData(BinaryReader reader)
        {
            List<FlashMeasure> list = new List<FlashMeasure>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                FlashMeasure m = new FlashMeasure();
                m.LoadFrom(reader);
                list.Add(m);
            }

            FlashData = list;
        }

        /// <summary>
        /// Parses the GPS file with Gps.Parse. Only on success does it relink flashes and spectra
        /// and report through connected how many got a fix; on failure connected stays 0.
        /// </summary>
        public bool AddGPS(string file, out int connected)
        {
            bool success = true;
            connected = 0;
            using (FileStream stream = File.OpenRead(file))
            {
                success = Gps.Parse(stream);
                if (success)
                {
                    connected = GpsConnect();
                }
            }
            return success;
        }

        /// <summary>
        /// Get spectrum description for user define.
        /// </summary>
        /// <param name="spec">Spectrum.</param>
        /// <returns>Description.</returns>
        public string GetSpectrumDescription(Spectrum spec)
        {
            // Description is parallel to MeasureData, so a spectrum not in the list gives index -1
            // and Description[-1] throws.
            int index = MeasureData.IndexOf(spec);
            return Description[index];
        }
    }
}
