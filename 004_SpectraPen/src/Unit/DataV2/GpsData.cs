/*
 * Holds GPS fixes as measurement items and reads them from logger files. GpsDataFileParser.Parse
 * reads a whole stream and picks a format from the header with ParseID. It then hands the buffer
 * to one of three parsers, which build GpsTimeData records from EverMore or EverMore11 bit-packed
 * words, or from GPX track points through Garmin. Every position is stored as a GpsLatitude and a
 * GpsLongitude, each keeping degrees, minutes and a hemisphere letter. FindNearest pairs a fix
 * with the Measurement closest to it in time.
 */
using DeviceLib.Unit.GPS;
using DeviceLib.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SpectraPen.Unit.DataV2
{
    public class GpsData : MeasurementItem
    {
        public IGpsCoor Longitude { get; private set; }
        public IGpsCoor Latitude { get; private set; }

        /// <summary>
        /// These properties cast back to the concrete types so ToBinary can write the
        /// decimal-degree Value. Both constructors always store a GpsLatitude and a GpsLongitude,
        /// so the as-casts find them.
        /// </summary>
        protected double latitude { get { return (Latitude as GpsLatitude).Value; } }
        protected double longitude { get { return (Longitude as GpsLongitude).Value; } }

        /// <summary>
        /// Passes 4 as the item id, which is the same id GetGPS searches for inside a Measurement.
        /// </summary>
        public GpsData(double latitude, double longitude, RawDataV2 rawData)
            : base(4, rawData)
        {
            Latitude = new GpsLatitude(latitude);
            Longitude = new GpsLongitude(longitude);
        }

        /// <summary>
        /// Converts each incoming coordinate to a double with IGpsCoorToDouble and rebuilds it
        /// through the decimal-degree constructors, so the stored Value is filled whatever IGpsCoor
        /// type came in.
        /// </summary>
        public GpsData(IGpsCoor latitude, IGpsCoor longitude, RawDataV2 rawData)
            : base(4, rawData)
        {
            double lat = latitude.IGpsCoorToDouble();
            double lon = longitude.IGpsCoorToDouble();

            Latitude = new GpsLatitude(lat);
            Longitude = new GpsLongitude(lon);
        }

        /// <summary>
        /// Writes the id 4 as an int, then latitude and longitude as doubles in that order, 20
        /// bytes in all.
        /// </summary>
        public override void ToBinary(BinaryWriter writer)
        {
            writer.Write(4);
            writer.Write(latitude);
            writer.Write(longitude);
        }

        public override string ToString()
        {
            return string.Format("{0}  {1}", Latitude, Longitude);
        }

        public class GpsLongitude : IGpsCoor
        {
            public int Degrees { get; private set; }
            public double Minutes { get; private set; }
            public char Type { get; private set; }
            public double Value { get; private set; }
            /// <summary>
            /// Degrees comes from truncating toward zero and Minutes from the absolute remainder.
            /// For -12.5 this gives Degrees -12, Minutes 30 and Type 'W'. Positive values give 'E',
            /// while zero and negative values give 'W'.
            /// </summary>
            public GpsLongitude(double value)
            {
                Degrees = (int)value;
                Minutes = (Math.Abs(value) - Math.Abs(Degrees)) * 60;
                Value = value;
                Type = value > 0 ? 'E' : 'W';
            }

            /// <summary>
            /// Takes already split parts as given, without checking them. The EverMore decoders
            /// pass unsigned degrees here and keep the hemisphere only in type.
            /// </summary>
            public GpsLongitude(int degrees, double minutes, char type)
            {
                Degrees = degrees;
                Minutes = minutes;
                Type = type;
            }

            /// <summary>
            /// Minutes print with four decimals in invariant culture, so 8.25 built through the
            /// decimal constructor renders as 8° 15.0000' E.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}° {1}' {2}", Degrees, Minutes.ToString("F4", CultureInfo.InvariantCulture), Type);
            }
        }

        public class GpsLatitude : IGpsCoor
        {
            public int Degrees { get; protected set; }
            public double Minutes { get; private set; }
            public char Type { get; private set; }
            public double Value { get; private set; }
            /// <summary>
            /// Uses the same split as GpsLongitude. Positive values give 'N', while zero and
            /// negative values give 'S'.
            /// </summary>
            public GpsLatitude(double value)
            {
                Degrees = (int)value;
                Minutes = (Math.Abs(value) - Math.Abs(Degrees)) * 60;
                Value = value;
                Type = value > 0 ? 'N' : 'S';
            }

            public GpsLatitude(int degrees, double minutes, char type)
            {
                Degrees = degrees;
                Minutes = minutes;
                Type = type;
            }

            public override string ToString()
            {
                return string.Format("{0}° {1}' {2}", Degrees, Minutes.ToString("F4", CultureInfo.InvariantCulture), Type);
            }
        }
    }

    static class GpsDataExtension
    {
        /// <summary>
        /// Returns the entry nearest to gpsTime only when it lies strictly within five minutes,
        /// otherwise null. An empty list also yields null, because Find returns -1 for it. The list
        /// must be sorted by Time in ascending order for the binary search to hold, and the gps
        /// argument is not read.
        /// </summary>
        public static Measurement FindNearest(this GpsData gps, DateTime gpsTime, List<Measurement> measurements)
        {
            TimeSpan maxDelta = new TimeSpan(0, 5, 0);

            var position = Find(0, measurements.Count - 1, gpsTime, measurements);

            if (position >= 0)
            {
                TimeSpan deltaTime;

                // Takes the absolute gap by subtracting the earlier time from the later one.
                if (gpsTime > measurements[position].Time)
                    deltaTime = gpsTime - measurements[position].Time;
                else
                    deltaTime = measurements[position].Time - gpsTime;

                if (deltaTime < maxDelta)
                    return measurements[position];
            }

            return null;
        }

        /// <summary>
        /// Binary search over the inclusive range l..h that narrows down to two adjacent entries
        /// and returns the closer one, favouring l on a tie. The midpoint stays in both halves
        /// because the nearest entry may be m itself. Example: with times 10:00, 10:04 and 10:10
        /// and a target of 10:05, m is 1. The search then checks the pair 1..2 with gaps of 1 and 5
        /// minutes, so it returns 1.
        /// </summary>
        static int Find(int l, int h, DateTime time, List<Measurement> measurements)
        {
            if (h < 0)
                return -1;

            if (l == h)
                return l;

            if (l == h - 1)
            {
                TimeSpan p = time - measurements[l].Time;
                TimeSpan n = measurements[h].Time - time;

                if (p > n)
                    return h;
                else
                    return l;
            }

            int m = (l + h) / 2;
            DateTime timeMiddle = measurements[m].Time;

            if (time < timeMiddle)
                return Find(l, m, time, measurements);
            if (time > timeMiddle)
                return Find(m, h, time, measurements);

            return m;
        }

    }

    /// <summary>
    /// Adds the fix time to a GpsData. The parsers in this file create each instance with a null
    /// owner.
    /// </summary>
    public class GpsTimeData : GpsData
    {
        public DateTime Time { get; private set; }

        public GpsTimeData(DateTime time, double latitude, double longitude, RawDataV2 rawData)
            : base(latitude, longitude, rawData)
        {
            Time = time;
        }

        public GpsTimeData(DateTime time, IGpsCoor latitude, IGpsCoor longitude, RawDataV2 rawData)
            : base(latitude, longitude, rawData)
        {
            Time = time;
        }
    }

    public static class GpsDataFileParser
    {
        private enum GpsID
        {
            Unknown,

            // ReSharper disable once InconsistentNaming
            EVER_MORE,

            // ReSharper disable once InconsistentNaming
            EVER_MORE_1_01,
            Garmin
        }

        /// <summary>
        /// Reads the whole stream into memory and returns null when the read comes up short or the
        /// format is unknown. ParseID moves position past the 16-byte header, where the EverMore
        /// parsers begin. The GPX parser reads the full buffer again instead.
        /// </summary>
        public static List<GpsTimeData> Parse(FileStream stream)
        {
            int position = 0;

            // read file contents
            byte[] buffer = new byte[stream.Length];
            if (stream.Read(buffer, 0, (int)stream.Length) != stream.Length)
                return null;

            GpsID gpsID = ParseID(buffer, ref position);

            if (gpsID == GpsID.EVER_MORE)
                return parseEverMore(buffer, ref position);
            if (gpsID == GpsID.EVER_MORE_1_01)
                return parseEverMoreV1_01(buffer, ref position);
            if (gpsID == GpsID.Garmin)
                return parseGarmin(buffer);

            return null;
        }

        /// <summary>
        /// Walks gpx, trk, trkseg and trkpt elements in turn and skips any other child. A missing
        /// gpx root, time element or lat/lon attribute makes the indexer return null, which then
        /// throws NullReferenceException.
        /// </summary>
        private static List<GpsTimeData> parseGarmin(byte[] buffer)
        {
            var data = new List<GpsTimeData>();

            string str = System.Text.Encoding.UTF8.GetString(buffer);

            var doc = new System.Xml.XmlDocument();
            // With no resolver, external entities and DTDs named in the document are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(str);

            var gpx = doc["gpx"];

            foreach (System.Xml.XmlNode item in gpx.ChildNodes)
            {
                if (item.Name != "trk")
                    continue;

                foreach (System.Xml.XmlNode trkseg in item.ChildNodes)
                {
                    if (trkseg.Name != "trkseg")
                        continue;

                    foreach (System.Xml.XmlNode pt in trkseg)
                    {
                        if (pt.Name != "trkpt")
                            continue;

                        // The time text is parsed with the current culture. Coordinates use the
                        // invariant culture, so a dot is always the decimal separator.
                        DateTime time = DateTime.Parse(pt["time"].InnerText);

                        double lat = double.Parse(pt.Attributes["lat"].InnerText, CultureInfo.InvariantCulture.NumberFormat);
                        double lon = double.Parse(pt.Attributes["lon"].InnerText, CultureInfo.InvariantCulture.NumberFormat);

                        var latitude = Garmin.ToLatitude(lat);
                        var longitude = Garmin.ToLongitude(lon);

                        var gps = new GpsTimeData(time, latitude, longitude, null);

                        data.Add(gps);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Reads 16-byte records from pos: a time word in machine byte order, a big-endian
        /// longitude, a big-endian latitude and four reserved bytes. It stops at the end of the
        /// buffer or at the all-ones time word. A trailing record shorter than its fields makes
        /// BitConverter throw.
        /// </summary>
        private static List<GpsTimeData> parseEverMoreV1_01(byte[] buffer, ref int pos)
        {
            var data = new List<GpsTimeData>();
            while (pos < buffer.Length)
            {
                // parse time
                uint time = BitConverter.ToUInt32(buffer, pos);
                pos += 4;

                // end of recorded data
                if (time == 0xFFFFFFFF)
                    return data;

                DateTime t = EverMore11.ToTime(time);

                // invert endian
                // longitude & latitude is big-endian
                uint coordinate = BitConverter.ToUInt32(buffer, pos);
                pos += 4;
                coordinate = coordinate.Swap();
                // Longitude comes before latitude in each record.
                GpsData.GpsLongitude longitude = EverMore11.ToLongitude(coordinate);
                coordinate = BitConverter.ToUInt32(buffer, pos);
                pos += 4;
                coordinate = coordinate.Swap();
                GpsData.GpsLatitude latitude = EverMore11.ToLatitude(coordinate);

                // reservation, 32 bits
                pos += 4;
                // The owner is null, so GetGPS and GetTime, which dereference Owner, throw for
                // these items.
                var gpsValue = new GpsTimeData(t, latitude, longitude, null);

                log.InfoFormat("time:{0} gps:{1}", gpsValue.Time, gpsValue);
                data.Add(gpsValue);
            }

            return data;
        }

        /// <summary>
        /// Uses the same 16-byte record layout and stop rules as parseEverMoreV1_01; only the time
        /// word is decoded with EverMore instead of EverMore11.
        /// </summary>
        private static List<GpsTimeData> parseEverMore(byte[] buffer, ref int pos)
        {
            var data = new List<GpsTimeData>();

            while (pos < buffer.Length)
            {
                // parse time
                uint time = BitConverter.ToUInt32(buffer, pos);
                pos += 4;

                // end of recorded data
                if (time == 0xFFFFFFFF)
                    return data;

                var t = EverMore.ToTime(time);

                // invert endian
                uint coordinate = BitConverter.ToUInt32(buffer, pos);
                pos += 4;
                coordinate = coordinate.Swap();
                var longitude = EverMore.ToLongitude(coordinate);
                coordinate = BitConverter.ToUInt32(buffer, pos);
                pos += 4;
                coordinate = coordinate.Swap();
                var latitude = EverMore.ToLatitude(coordinate);

                // reservation, 32 bits
                pos += 4;
                var gpsValue = new GpsTimeData(t, latitude, longitude, null);

                log.InfoFormat("time:{0} gps:{1}", gpsValue.Time, gpsValue);
                data.Add(gpsValue);
            }

            return data;
        }

        /// <summary>
        /// Tries three checks in order: a zero-terminated ASCII name in the first 16 bytes, a GPX
        /// opening tag in the first 256 bytes, and a plausible EverMore time in the first four
        /// bytes. pos moves forward by 16 whichever check succeeds.
        /// </summary>
        private static GpsID ParseID(byte[] buffer, ref int pos)
        {
            int nameLength = 0;
            // format '\0'
            for (var i = 0; i < 16; i++)
                if (buffer[i] == 0x00)
                {
                    // nameLength is the index of the first zero byte. If none of the first 16
                    // bytes is zero it stays 0 and the name is empty. A buffer shorter than 16
                    // bytes with no earlier zero throws IndexOutOfRangeException.
                    nameLength = i;
                    break;
                }

            string fileHead = System.Text.Encoding.ASCII.GetString(buffer, 0, nameLength);

            pos += 16;
            log.InfoFormat("file id is {0}", fileHead);

            if (fileHead == "EverMore")
                return GpsID.EVER_MORE;
            if (fileHead == "EverMoreV1.01")
                return GpsID.EVER_MORE_1_01;

            fileHead = System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length > 256 ? 256 : buffer.Length);
            // An index of 0 does not match, so the tag has to follow some text, such as an XML
            // declaration.
            if (fileHead.IndexOf(@"<gpx xmlns=""http://www.topografix.com/GPX/1/1""") > 0)
                return GpsID.Garmin;

            try
            {
                // An invalid date field makes the DateTime constructor throw, and that maps to
                // Unknown. A decoded year from 2009 up to 2099 counts as EverMore.
                DateTime time = EverMore.ToTime(BitConverter.ToUInt32(buffer, 0));

                if (time.Year >= 2009 && time.Year < 2100)
                    return GpsID.EVER_MORE;
            }
            catch
            {
                return GpsID.Unknown;
            }

            return GpsID.Unknown;
        }

        /// <summary>
        /// log4net logger named after the declaring type, shared by all parsing methods.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }

    public static class EverMore
    {
        /// <summary>
        /// Bits 24-30 hold the years after 2000, bits 20-23 the month, 15-19 the day, 10-14 the
        /// hour, 4-9 the minute and 0-3 the second. Bit 31 is dropped. For example, 0x0A32B1E7
        /// decodes to 2010-03-05 12:30:07 UTC, which is then converted to local time. An
        /// out-of-range field such as month 0 throws ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime ToTime(uint value)
        {
            int year = ((int)value & 0x7F000000) >> 24;
            int month = ((int)value & 0xF00000) >> 20;
            int day = ((int)value & 0xF8000) >> 15;
            int hour = ((int)value & 0x7C00) >> 10;
            int minute = ((int)value & 0x03F0) >> 4;
            int second = (int)value & 0x0F;

            var time = new DateTime(2000 + year, month, day, hour, minute, second, DateTimeKind.Utc);

            return time.ToLocalTime();
        }

        /// <summary>
        /// The top byte holds whole degrees and a set bit 23 means 'W'. Bits 16-22 hold whole
        /// minutes, and the two low bytes hold the minute fraction as two-digit groups. For
        /// example, mm 30, hh 12 and ll 34 give 30 + 1234 / 10000 = 30.1234. Degrees are always
        /// non-negative.
        /// </summary>
        public static GpsData.GpsLongitude ToLongitude(uint value)
        {
            int dd = (int)((value & 0xFF000000) >> 24);
            int sign = ((int)value & 0x800000) >> 23;
            int mm = ((int)value & 0x7F0000) >> 16;
            int hh = ((int)value & 0xFF00) >> 8;
            int ll = (int)value & 0xFF;
            double dm = mm + (hh * 100 + ll) / 10000d;

            char type = sign > 0 ? 'W' : 'E';

            return new GpsData.GpsLongitude(dd, dm, type);
        }

        /// <summary>
        /// Uses the same layout as ToLongitude; a set bit 23 gives 'S' and a clear one gives 'N'.
        /// </summary>
        public static GpsData.GpsLatitude ToLatitude(uint value)
        {
            int dd = (int)((value & 0xFF000000) >> 24);
            int sign = ((int)value & 0x800000) >> 23;
            int mm = ((int)value & 0x7F0000) >> 16;
            int hh = ((int)value & 0xFF00) >> 8;
            int ll = (int)value & 0xFF;
            double dm = mm + (hh * 100 + ll) / 10000d;

            char type = sign > 0 ? 'S' : 'N';

            return new GpsData.GpsLatitude(dd, dm, type);
        }
    }

    /// <summary>
    /// Only ToTime differs from EverMore; the coordinate methods repeat the EverMore layout.
    /// </summary>
    static class EverMore11
    {
        /// <summary>
        /// The year offset sits in the top six bits from bit 26. Then come month in four bits from
        /// 22, day in five from 17, hour in five from 12, minute in six from 6 and second in six
        /// from 0. For example, 0x28CAC787 decodes as year 10, month 3, day 5, 12:30:07 UTC, which
        /// is then converted to local time.
        /// </summary>
        public static DateTime ToTime(uint value)
        {
            int year = ((int)value & unchecked((int)0xFC000000)) >> 26;
            int month = ((int)value & 0x3C00000) >> 22;
            int day = ((int)value & 0x3E0000) >> 17;
            int hour = ((int)value & 0x1F000) >> 12;
            int minute = ((int)value & 0xFC0) >> 6;
            int second = (int)value & 0x3F;

            var time = new DateTime(2000 + year, month, day, hour, minute, second, DateTimeKind.Utc);

            return time.ToLocalTime();
        }

        public static GpsData.GpsLongitude ToLongitude(uint value)
        {
            int dd = (int)((value & 0xFF000000) >> 24);
            int sign = ((int)value & 0x800000) >> 23;
            int mm = ((int)value & 0x7F0000) >> 16;
            int hh = ((int)value & 0xFF00) >> 8;
            int ll = (int)value & 0xFF;
            double dm = mm + (hh * 100 + ll) / 10000d;

            char type = sign > 0 ? 'W' : 'E';

            return new GpsData.GpsLongitude(dd, dm, type);
        }

        public static GpsData.GpsLatitude ToLatitude(uint value)
        {
            int dd = (int)((value & 0xFF000000) >> 24);
            int sign = ((int)value & 0x800000) >> 23;
            int mm = ((int)value & 0x7F0000) >> 16;
            int hh = ((int)value & 0xFF00) >> 8;
            int ll = (int)value & 0xFF;
            double dm = mm + (hh * 100 + ll) / 10000d;

            char type = sign > 0 ? 'S' : 'N';

            return new GpsData.GpsLatitude(dd, dm, type);
        }
    }

    /// <summary>
    /// Wraps GPX decimal degrees in the decimal-degree constructors, so Value, Degrees, Minutes and
    /// the hemisphere are all filled.
    /// </summary>
    public static class Garmin
    {
        public static GpsData.GpsLongitude ToLongitude(double value)
        {
            return new GpsData.GpsLongitude(value);
        }

        public static GpsData.GpsLatitude ToLatitude(double value)
        {
            return new GpsData.GpsLatitude(value);
        }
    }
}
