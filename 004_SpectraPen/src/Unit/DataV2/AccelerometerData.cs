/*
 * Holds one accelerometer reading of three axis values, tagged with item code 6 both in the base
 * and in its binary form.
 */
namespace SpectraPen.Unit.DataV2
{
    public class AccelerometerData : MeasurementItem
    {
        public float XAcceleration { get; private set; }
        public float YAcceleration { get; private set; }
        public float ZAcceleration { get; private set; }

        public AccelerometerData(float xAcceleration, float yAcceleration, float zAcceleration, RawDataV2 rawData) : base(6, rawData)
        {
            XAcceleration = xAcceleration;
            YAcceleration = yAcceleration;
            ZAcceleration = zAcceleration;
        }

        public override void ToBinary(System.IO.BinaryWriter writer)
        {
            // Layout: the int tag 6, then X, Y and Z as 4-byte floats, 16 bytes in all.
            writer.Write(6);
            writer.Write(XAcceleration);
            writer.Write(YAcceleration);
            writer.Write(ZAcceleration);
        }
    }
}
