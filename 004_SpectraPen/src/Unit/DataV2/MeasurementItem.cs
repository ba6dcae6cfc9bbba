/*
 * Base for records held by a RawDataV2, each tagged with an id and a flag for edits. The
 * extensions find an item's Measurement through its owner to reach the GPS and time items stored
 * beside it.
 */
using System.IO;

namespace SpectraPen.Unit.DataV2
{
    public abstract class MeasurementItem
    {
        public int Id { get; private set; }
        /// <summary>
        /// Subclass setters set this when a value changes; ResetModified clears it.
        /// </summary>
        public bool Modified { get; protected set; }
        public RawDataV2 Owner { get; private set; }

        public MeasurementItem(int id, RawDataV2 owner)
        {
            Id = id;
            Owner = owner;
        }

        public void ResetModified()
        {
            Modified = false;
        }

        public abstract void ToBinary(BinaryWriter writer);
    }

    public static class MeasurementItemExtension
    {
        public static GpsData GetGPS(this MeasurementItem data)
        {
            var measurement = data.Owner.GetMeasurementByItem(data);

            if (measurement == null)
                return null;

            var item = measurement.GetFirstMeasurementById(4);

            if (item != null)
                return item as GpsData;

            return null;
        }

        /// <summary>
        /// Unlike GetGPS, this does not check for a missing Measurement, so an item the owner
        /// cannot place throws NullReferenceException.
        /// </summary>
        public static System.DateTime GetTime(this MeasurementItem data)
        {
            var measurement = data.Owner.GetMeasurementByItem(data);

            return measurement.Time;
        }
    }
}
