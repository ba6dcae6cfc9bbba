/*
 * Groups the items of one measurement and looks them up by item id; the lookups return null
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SpectraPen.Unit.DataV2
{
    public class Measurement
    {
        /// <summary>
        /// Reads the first item with id 2 as a TimeData. When there is none, or it has another
        /// type, the cast yields null and the getter throws NullReferenceException.
        /// </summary>
        public DateTime Time { get { return (GetFirstMeasurementById(2) as TimeData).Time; } }
        public List<MeasurementItem> Measurements { get; private set; } = new List<MeasurementItem>();

        /// <summary>
        /// Builds a new list on each call, which is empty when no item matches.
        /// </summary>
        public List<MeasurementItem> GetMeasurementsById(int id)
        {
            try
            {
                return Measurements.Where((measurement) => measurement.Id == id).ToList();
            }
            catch
            {
                return null;
            }
        }

        public MeasurementItem GetFirstMeasurementById(int id)
        {
            try
            {
                List<MeasurementItem> value = GetMeasurementsById(id);

                if (value != null && value.Count > 0)
                    return value.First();

                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
