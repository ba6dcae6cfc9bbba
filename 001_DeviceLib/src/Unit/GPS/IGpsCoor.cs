namespace DeviceLib.Unit.GPS
{
    /// <summary>
    /// A coordinate in whole degrees and minutes; Type is the hemisphere letter.
    /// </summary>
    public interface IGpsCoor
    {
        int Degrees { get; }
        double Minutes { get; }
        char Type { get; }
    }

    public class GpsCoor : IGpsCoor
    {
        public int Degrees { get; private set; }
        public double Minutes { get; private set; }
        public char Type { get; private set; }

        public GpsCoor(int degrees, double minutes, char type)
        {
            Degrees = degrees;
            Minutes = minutes;
            Type = type;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}° {1:F4}' {2}", Degrees, Minutes, Type);
        }
    }

    /// <summary>
    /// Conversions between coordinates, signed decimal degrees and the device's packed form: the
    /// top byte holds the degrees, bit 23 the west or south flag, bits 16-22 whole minutes, and the
    /// two low bytes two pairs of minute decimals.
    /// </summary>
    public static class GpsExtension
    {
        public static double IGpsCoorToDouble(this IGpsCoor coor)
        {
            double value = System.Math.Abs(coor.Degrees) + coor.Minutes / 60.0;
            return IsNegative(coor) ? -value : value;
        }

        public static IGpsCoor ToLongitude(this uint value)
        {
            return Unpack(value, 'W', 'E');
        }

        public static IGpsCoor ToLatitude(this uint value)
        {
            return Unpack(value, 'S', 'N');
        }

        public static uint Pack(this IGpsCoor coor)
        {
            int decimals = (int)System.Math.Round((coor.Minutes - System.Math.Floor(coor.Minutes)) * 10000);
            uint packed = (uint)(System.Math.Abs(coor.Degrees) & 0xFF) << 24;
            if (IsNegative(coor))
                packed |= 0x800000;
            packed |= (uint)((int)coor.Minutes & 0x7F) << 16;
            packed |= (uint)((decimals / 100) << 8 | decimals % 100);
            return packed;
        }

        private static IGpsCoor Unpack(uint value, char negative, char positive)
        {
            int minutes = (int)(value >> 16) & 0x7F;
            int decimals = (int)((value >> 8) & 0xFF) * 100 + (int)(value & 0xFF);
            return new GpsCoor((int)(value >> 24), minutes + decimals / 10000.0, (value & 0x800000) != 0 ? negative : positive);
        }

        private static bool IsNegative(IGpsCoor coor)
        {
            char type = char.ToUpperInvariant(coor.Type);
            return type == 'W' || type == 'S';
        }
    }
}
