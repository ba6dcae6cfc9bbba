using System;
using System.IO;

namespace SpectraPen.Unit.DataV2
{
    /// <summary>
    /// The time of a measurement, stored as measurement item id 2.
    /// </summary>
    public class TimeData : MeasurementItem
    {
        public DateTime Time { get; private set; }

        public TimeData(DateTime time, RawDataV2 owner)
            : base(2, owner)
        {
            Time = time;
        }

        /// <summary>
        /// Record layout: tag 2, then the time as DateTime.ToBinary.
        /// </summary>
        public override void ToBinary(BinaryWriter writer)
        {
            writer.Write(2);
            writer.Write(Time.ToBinary());
        }
    }
}
