/*
 * Checks how RawDataV2 and the other data classes turn the emulated device's memory and saved
 * files into spectra, flash readings, JSON and CSV export. Most tests start from Download, which
 * reads FakeIO the way the program does, so they share its fixed contents: eight measurements
 * whose types, references and GPS fixes the first test pins down. Round-trip tests save to a temp
 * file and load it back. The format tests write files by hand with BinaryWriter, so their write
 * order is the order the loader reads.
 */
using System;
using System.IO;
using System.Linq;
using DeviceLib;
using DeviceLib.Unit.GPS;
using Newtonsoft.Json.Linq;
using SpectraPen.Unit.DataV2;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        /// <summary>
        /// The emulated device's memory, read as the program downloads it.
        /// </summary>
        public static RawDataV2 Download()
        {
            var io = new FakeIO();
            // The buffer takes its length from ML, and MR fills all of it from offset 0 with no
            // progress callback.
            var memory = new byte[Command.ML(io)];
            Command.MR(io, memory, 0, memory.Length, null);
            // The device info text is used twice: Config parses it for the sconst and iconst
            // arrays, and RawDataV2 receives it whole.
            string info = Command.DI(io);
            var config = new Config();
            config.Deserialize(info);
            return new RawDataV2(memory, info, config.device.sconst, config.device.iconst);
        }

        [Fact]
        public void DeviceMemoryParsesIntoMeasurements()
        {
            var data = Download();
            // Eight spectra come out in memory order, with one Reference at index 3.
            Assert.Equal(new[] { TypeID.Scope, TypeID.Scope, TypeID.Scope, TypeID.Reference, TypeID.Transmittance, TypeID.Absorbance, TypeID.Scope, TypeID.Scope },
                data.SpecList.Select(s => s.TypeID).ToArray());
            Assert.Equal(8, data.MeasureData.Count);
            // The Transmittance and the Absorbance store 3, the index of that Reference, while a
            // Scope stores -1.
            Assert.Equal(3, data.SpecList[4].Reference);
            Assert.Equal(3, data.SpecList[5].Reference);
            Assert.Equal(-1, data.SpecList[0].Reference);
            // MeasureIndex skips the Reference: the seven measurements are numbered 1 to 7 and the
            // Reference gets -1, yet MeasureData still holds all 8 entries.
            Assert.Equal(new[] { 1, 2, 3, -1, 4, 5, 6, 7 }, data.SpecList.Select(s => s.MeasureIndex));
            Assert.All(data.SpecList, s => Assert.Equal(256, s.Data.Length));
            Assert.Equal(11.7, data.SpecList[7].GetGPS().Latitude.IGpsCoorToDouble(), 6);
            // Pixel 0 takes only the first constant, sconst[0] = 324.12; the version-one test
            // shows the next term, with 300 and 2 giving 302 at pixel 1.
            Assert.Equal(324.12, data.Wavelength(0), 6);
            Assert.False(data.Modified);
        }

        [Fact]
        public void SavedDataLoadsBackTheSame()
        {
            var data = Download();
            // Freshly downloaded data is not Modified; SetName sets the flag and SaveTo clears it.
            data.SpecList[1].SetName("leaf");
            Assert.True(data.Modified);
            var file = Path.GetTempFileName();
            data.SaveTo(file);
            Assert.False(data.Modified);

            // Load is static and builds a separate RawDataV2, so every check below compares two
            // distinct objects, and the loaded one starts unmodified.
            var back = RawDataV2.Load(file);
            Assert.Equal(data.DeviceInfo, back.DeviceInfo);
            Assert.Equal(data.SpecList.Select(s => s.TypeID), back.SpecList.Select(s => s.TypeID));
            Assert.Equal(data.SpecList.Select(s => s.Name), back.SpecList.Select(s => s.Name));
            Assert.Equal(data.SpecList.Select(s => s.Reference), back.SpecList.Select(s => s.Reference));
            // Index 5 is the Absorbance, whose values depend on the Reference at index 3, so equal
            // arrays show that the reference link survives the round trip.
            Assert.Equal(data.SpecList[5].ToArray(), back.SpecList[5].ToArray());
            Assert.Equal(data.SpecList.Select(s => s.GetGPS().ToString()), back.SpecList.Select(s => s.GetGPS().ToString()));
            Assert.Equal(data.SpecList.Select(s => s.GetTime()), back.SpecList.Select(s => s.GetTime()));
            Assert.False(back.Modified);
        }

        [Fact]
        public void VersionOneFileLoads()
        {
            var time = new DateTime(2020, 5, 4, 10, 0, 0);
            var file = Path.GetTempFileName();
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                // BinaryWriter prefixes strings with their length. The header string and 2 come
                // first, then the two Spectrum records, six wavelength constants, the device JSON,
                // and the flash and GPS sections.
                writer.Write("SpectroPen Data");
                writer.Write(2);
                // The Reference is all 1000 and the Transmittance all 250, with reference 0, so
                // the loaded Transmittance gives 250 / 1000 = 0.25.
                new Spectrum(time, Spectrum.TypeID.Reference, "white", 10, -1, -1, Enumerable.Repeat((ushort)1000, 256).ToArray()).SaveTo(writer);
                new Spectrum(time, Spectrum.TypeID.Transmittance, "leaf", 10, -1, 0, Enumerable.Repeat((ushort)250, 256).ToArray()).SaveTo(writer);
                // The constants 300 and 2 make Wavelength(1) = 300 + 2 × 1 = 302.
                foreach (var c in new[] { 300.0, 2, 0, 0, 0, 0 })
                    writer.Write(c);
                writer.Write("{device:{sconst:[300,2,0,0,0,0],iconst:[1,0]}}");
                writer.Write(0); // flash records
                writer.Write(1); // GPS fixes
                // The single GPS fix is one minute later than both spectra, yet it still attaches
                // to them; 48° 9' N becomes 48 + 9/60 = 48.15, while GetTime keeps the spectrum's
                // own time.
                writer.Write(time.AddMinutes(1).ToBinary());
                writer.Write(new GpsCoor(17, 6, 'E').Pack());
                writer.Write(new GpsCoor(48, 9, 'N').Pack());
            }

            var data = RawDataV2.Load(file);
            Assert.Equal(new[] { "white", "leaf" }, data.SpecList.Select(s => s.Name));
            Assert.Equal(0.25, data.SpecList[1].ToArray()[0], 6);
            Assert.Equal(302, data.Wavelength(1), 6);
            Assert.Equal(48.15, data.SpecList[1].GetGPS().Latitude.IGpsCoorToDouble(), 6);
            Assert.Equal(time, data.SpecList[1].GetTime());
        }

        [Fact]
        public void FileWithoutDataIsRefused()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "Some text");
            // Text without the header is refused with a message saying so, and an empty file also
            // throws instead of loading as empty data.
            Assert.Contains("not a file with data", Assert.ThrowsAny<Exception>(() => RawDataV2.Load(file)).Message);
            File.WriteAllText(file, "");
            Assert.ThrowsAny<Exception>(() => RawDataV2.Load(file));

            // A version this program can't read is refused, not read as empty.
            using (var writer = new BinaryWriter(File.Create(file)))
                RawDataV2.WriteString(writer, "SpectrapenData3.0");
            // SpectraPen.Data.RawData.LoadFrom reads the header that RawDataV2.WriteString wrote
            // and names version 3 in its error.
            Assert.Contains("version 3", Assert.ThrowsAny<Exception>(() => new SpectraPen.Data.RawData(null).LoadFrom(file)).Message);
        }

        [Fact]
        public void FlashReadingsLineUpAndAreValidJson()
        {
            // A reflectance whose reference equals its background divides by zero.
            var data = Download();
            // AddMeasurement is non-public, so it is called through reflection; the reading's
            // reference and background are both 100.
            typeof(RawDataV2).GetMethod("AddMeasurement", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(data, new object[] { DateTime.Now, new FlashData(FlashData.FlashType.Reflectance, 500, 600, 100, 100, 0, 50, data) });
            // JSON has no NaN or infinity, so the undefined result must come out as null; the
            // FlashMeasure class in SpectraPen.Data is held to the same rule.
            Assert.Equal(JTokenType.Null, JObject.Parse(data.FlashList[0].ToJSON())["result"].Type);
            var old = new SpectraPen.Data.FlashMeasure { Type = SpectraPen.Data.FlashMeasure.Typ.Reflectance, RefBackground = 100, Reference = 100, Value = 50 };
            Assert.Equal(JTokenType.Null, JObject.Parse(old.ToJSON())["result"].Type);

            var text = new StringWriter();
            // The export uses no export items, CSV single-file settings and ';' as the separator,
            // and it writes into the StringWriter.
            new SpectraPen.Data.ExportClasses.ExportFlash(data, null, ';').Export(text, new SpectraPen.Unit.Data.ExportClasses.ExportSettings(
                new SpectraPen.Unit.Data.ExportClasses.ExportItem[0], false, new SpectraPen.Unit.Data.ExportClasses.ExportFileSettings(
                    SpectraPen.Unit.Data.ExportClasses.ExportFile.CSV, SpectraPen.Unit.Data.ExportClasses.ExportFileType.SingleFile)));
            var lines = text.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            int header = Array.FindIndex(lines, l => l.Contains("Light [nm]"));
            // In the row under the header, the value 500 given to FlashData must sit in the same
            // column as "Light [nm]"; a shifted row fails here.
            Assert.Equal(Array.IndexOf(lines[header].Split(';'), "Light [nm]"), Array.IndexOf(lines[header + 1].Split(';'), "500"));
        }

        [Fact]
        public void RemovedMeasurementTakesItsUnusedDarkAndRaw()
        {
            // DarkCurrent and Reference are list indices: the raw spectrum points to the dark at
            // 0, and the measurement points to the raw at 1 and the dark at 0.
            var dark = new Spectrum { ID = Spectrum.TypeID.DARK };
            var raw = new Spectrum { ID = Spectrum.TypeID.RAW, DarkCurrent = 0 };
            var measurement = new Spectrum { ID = Spectrum.TypeID.Transmittance, DarkCurrent = 0, Reference = 1 };
            // Description and Index get one entry per spectrum, matching MeasureData's length.
            var data = new SpectraPen.Data.RawData(null)
            {
                MeasureData = new System.Collections.Generic.List<Spectrum> { dark, raw, measurement },
                Description = new System.Collections.Generic.List<string> { null, null, null },
                Index = new System.Collections.Generic.List<int?> { null, null, null },
            };
            // The dark and raw entries serve only the removed measurement, so all three go and the
            // list ends empty.
            new SpectraPen.Unit.RawDataGarbageCollector(data).RemoveSpectrum(measurement);
            Assert.Empty(data.MeasureData);
        }

        [Fact]
        public void DecimalPlacesAreCountedInExponentForm()
        {
            // In .NET, 0.00001 formats as 1E-05, so the count of 5 comes from the exponent, not
            // from digits after a point.
            Assert.Equal(5, SpectraPen.Data.VectorValues.DecimalNumbers(0.00001));
        }

        [Fact]
        public void JsonHoldsWavelengthsAndScopeAndTransmittanceSpectra()
        {
            var json = JObject.Parse(Download().ToJSON());
            Assert.Equal("C11009MA", (string)json["device"]["spectrometer"]);
            Assert.Equal(256, json["wavelength"].Count());
            // The first wavelength reads as 324 when taken as an int, which fits sconst[0] =
            // 324.12.
            Assert.Equal(324, (int)json["wavelength"][0]);
            // Of the eight spectra only Scope and Transmittance are written, leaving six; the
            // Reference and the Absorbance are left out, and the Transmittance lands at index 3.
            Assert.Equal(new[] { "Scope", "Scope", "Scope", "Transmittance", "Scope", "Scope" }, json["spectrum"].Select(s => (string)s["type"]));
            Assert.Equal(256, json["spectrum"][3]["data"].Count());
            // The downloaded memory holds no flash readings, so flashdata is an empty array.
            Assert.Empty(json["flashdata"]);
        }
    }
}
