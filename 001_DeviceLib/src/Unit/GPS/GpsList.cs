using System;
using System.Collections.Generic;
using System.IO;

namespace DeviceLib.Unit.GPS
{
    /// <summary>
    /// Fixes in the order they were added. The stored form is a count, then per fix its time
    /// (DateTime.ToBinary) and its packed coordinates.
    /// </summary>
    public class GpsList
    {
        private static readonly TimeSpan Near = new TimeSpan(0, 5, 0);
        private readonly List<GpsItem> items = new List<GpsItem>();

        public int Count => items.Count;

        public void Add(GpsItem item)
        {
            items.Add(item);
        }

        public void Read(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
                Add(new GpsItem(DateTime.FromBinary(reader.ReadInt64()), reader));
        }

        /// <summary>
        /// Adds the fixes of a stream in the stored form; false when it does not hold one.
        /// </summary>
        public bool Parse(Stream stream)
        {
            try
            {
                Read(new BinaryReader(stream));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The fix nearest in time, or null when none is within five minutes.
        /// </summary>
        public GpsItem FindNearest(DateTime time)
        {
            GpsItem best = null;
            foreach (var item in items)
                if (best == null || (item.Time - time).Duration() < (best.Time - time).Duration())
                    best = item;
            return best != null && (best.Time - time).Duration() < Near ? best : null;
        }
    }
}
