/*
 * Holds one GPS fix, its time with longitude and latitude, and moves it to and from the device's
 * packed form. The reader constructor takes two packed 32-bit values, longitude first, and Write
 * emits them in that same order, so the two round-trip.
 */
using System;
using System.IO;

namespace DeviceLib.Unit.GPS
{
    /// <summary>
    /// One position fix at a time.
    /// </summary>
    public class GpsItem
    {
        public DateTime Time { get; private set; }
        public IGpsCoor Longitude { get; private set; }
        public IGpsCoor Latitude { get; private set; }

        public GpsItem(DateTime time, IGpsCoor longitude, IGpsCoor latitude)
        {
            Time = time;
            Longitude = longitude;
            Latitude = latitude;
        }

        /// <summary>
        /// Reads the packed longitude, then the packed latitude.
        /// </summary>
        public GpsItem(DateTime time, BinaryReader reader)
            : this(time, reader.ReadUInt32().ToLongitude(), reader.ReadUInt32().ToLatitude())
        {
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(Longitude.Pack());
            writer.Write(Latitude.Pack());
        }

        public override string ToString()
        {
            // Latitude is printed before longitude, the reverse of the stored order.
            return string.Format("{0}  {1}", Latitude, Longitude);
        }
    }
}
