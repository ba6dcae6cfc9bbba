using System.IO;

namespace DeviceLib.Utils
{
    public static class Util
    {
        /// <summary>
        /// A boot loader marks its greeting with "-Boot".
        /// </summary>
        public static bool IsBoot(string hello)
        {
            return hello != null && hello.Contains("-Boot");
        }

        public static ushort ReadUInt16(BinaryReader reader)
        {
            return reader.ReadUInt16();
        }

        public static bool Eof(this BinaryReader reader)
        {
            return reader.BaseStream.Position >= reader.BaseStream.Length;
        }

        /// <summary>
        /// Reverses the byte order.
        /// </summary>
        public static uint Swap(this uint value)
        {
            return (value >> 24) | ((value >> 8) & 0xFF00) | ((value << 8) & 0xFF0000) | (value << 24);
        }
    }
}
